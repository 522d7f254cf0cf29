using UnityEngine;

// No root motion here: Walk and the strafes move the passenger in Update; the Animator only gets the state.
public class HumanControl : MonoBehaviour
{
    public float walkSpeed = 1.2f;
    public float strafeSpeed = 1f;
    Animator animator;
    bool walking;
    int strafe;

    public void SetAnimator()
    {
        animator = GetComponent<Animator>();
    }

    void SetState(string parameter, bool value)
    {
        if (animator != null) {
            animator.SetBool(parameter, value);
        }
    }

    void Update()
    {
        if (walking) {
            transform.position += transform.forward * walkSpeed * Time.deltaTime;
        }
        if (strafe != 0) {
            transform.position += transform.right * strafe * strafeSpeed * Time.deltaTime;
        }
    }

    public void Walk()
    {
        walking = true;
        StrafeStop();
        SetState("Walk", true);
    }

    public void WalkStop()
    {
        walking = false;
        StrafeStop();
        SetState("Walk", false);
    }

    public void RotateLeft()
    {
        SetState("RotateLeft", true);
        SetState("RotateRight", false);
    }

    public void RotateRight()
    {
        SetState("RotateRight", true);
        SetState("RotateLeft", false);
    }

    public void RotateStop()
    {
        SetState("RotateLeft", false);
        SetState("RotateRight", false);
    }

    public void StrafeLeft()
    {
        Strafe(-1);
    }

    public void StrafeRight()
    {
        Strafe(1);
    }

    void Strafe(int side)
    {
        walking = false;
        strafe = side;
        SetState("Walk", false);
        SetState("StrafeLeft", side < 0);
        SetState("StrafeRight", side > 0);
    }

    void StrafeStop()
    {
        strafe = 0;
        SetState("StrafeLeft", false);
        SetState("StrafeRight", false);
    }
}
