/*
 * Pairs a name and a railway TransformInfo with a DisplayableObjectOnRailway parent. Text and
 * GameObject requests are forwarded to that parent, and the public tempDistance field is exposed
 * through GetDistance.
 */
using UnityEngine;

[System.Serializable]
public class DisplayableInfotOnRailway
{
    public string name = string.Empty;
    public DisplayableObjectOnRailway parent;
    public RailwayLaneController.TransformInfo info;
    public float tempDistance;



    public float GetDistance()
    {
        return tempDistance;
    }

    /// <summary>
    /// Needs a non-null parent, such as the one stored by Set.
    /// </summary>
    public string GetText()
    {
        return parent.GetText();
    }

    public GameObject GetGameObject()
    {
        return parent.GetGameObject();
    }

    /// <summary>
    /// Set resets tempDistance to 0, and GetDistance returns the stored value.
    /// </summary>
    public virtual void Set(DisplayableObjectOnRailway inParent, string inName, RailwayLaneController.TransformInfo inInfo)
    {
        parent = inParent;
        name = inName;
        info = inInfo;
        tempDistance = 0;
    }
}
