/*
 * Also runs in edit mode. On Start and on every game-scene load it snaps its TransformInfo to the
 * nearest lane and point, recording the change for undo.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjectOnRailway : MonoBehaviour {
	public RailwayLaneController.TransformInfo info;
	/// <summary>
	/// Creates info when it is missing, so the lane lookup has an object to write into.
	/// </summary>
	public void FindNearestSpline()
	{
		UndoRecorder.Record(this);
		if(info == null)
		{
			info = new RailwayLaneController.TransformInfo();
		}
		RailwayLaneController.GiveMeNearestLaneAndPoint(transform, info, true);
		UndoRecorder.DirtMe(this);
	}

    protected void Start()
    {
        FindNearestSpline();
    }

	void OnEnable()
	{
		GameEvents.OnGameSceneLoaded += FindNearestSpline;
	}
	void OnDisable()
	{
		GameEvents.OnGameSceneLoaded -= FindNearestSpline;
	}
}
