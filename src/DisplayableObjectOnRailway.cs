/*
 * Abstract base for railway items that give text and a GameObject and may carry a signal or
 * obstacle. dispInfos holds the entries whose getters forward back to this object.
 */
using UnityEngine;

public abstract class DisplayableObjectOnRailway
{
    public DisplayableInfotOnRailway[] dispInfos;

    public abstract string GetText();
    public abstract GameObject GetGameObject();
    public abstract bool HasSignal();
    public abstract bool HasObstacle();
    public abstract bool TryGetSignal(out SemaforState.Signal outSignal);
    public abstract bool TryGetObstacle(out RailwayObstacle outObstacle);
    public abstract SemaforState.Signal GetSignal();
    public abstract RailwayObstacle GetObstacle();
}
