/*
 * Turns walk, strafe and rotate commands into Animator bools, and Update moves the transform for
 * the first two. Walking and strafing exclude each other: each clears the other's flag and bools.
 * Rotation only sets bools. SetAnimator must be called before any action method, since they all
 * use the cached animator.
 */
using UnityEngine;

// No root motion here: Walk and the strafes move the passenger in Update; the Animator only gets the state.
public class HumanControl : MonoBehaviour {
    public float walkSpeed = 1.2f;
    public float strafeSpeed = 1f;
    Animator animator;
    bool walking;
    int strafe;

    public void SetAnimator() {
        animator = GetComponent<Animator>();
    }

    void Update() {
        if (walking) {
            // The offset is walkSpeed times frame time: at 1.2 for a 0.5 s frame the passenger
            // moves 0.6 units forward.
            transform.position += transform.forward * walkSpeed * Time.deltaTime;
        }
        if (strafe != 0) {
            // strafe is -1, 0 or 1, so its sign alone picks the side along transform.right.
            transform.position += transform.right * strafe * strafeSpeed * Time.deltaTime;
        }
    }

    public void Walk() {
        walking = true;
        StrafeStop();
        animator.SetBool("Walk", true);
    }

    public void WalkStop() {
        walking = false;
        StrafeStop();
        animator.SetBool("Walk", false);
    }

    public void RotateLeft() {
        animator.SetBool("RotateLeft", true);
        animator.SetBool("RotateRight", false);
    }

    public void RotateRight() {
        animator.SetBool("RotateRight", true);
        animator.SetBool("RotateLeft", false);
    }

    public void RotateStop() {
        animator.SetBool("RotateLeft", false);
        animator.SetBool("RotateRight", false);
    }

    public void StrafeLeft() {
        Strafe(-1);
    }

    public void StrafeRight() {
        Strafe(1);
    }

    /// <summary>
    /// Strafing cancels walking, and only the animator bool for the chosen side stays true.
    /// </summary>
    void Strafe(int side) {
        walking = false;
        strafe = side;
        animator.SetBool("Walk", false);
        animator.SetBool("StrafeLeft", side < 0);
        animator.SetBool("StrafeRight", side > 0);
    }

    void StrafeStop() {
        strafe = 0;
        animator.SetBool("StrafeLeft", false);
        animator.SetBool("StrafeRight", false);
    }
}
