/*
 * Raises the static brake event with the given value; with no subscribers, BrakeServiceValueChange
 * does nothing.
 */
using Jalnovio;

public class HUDEvents : Singleton<HUDEvents> {
    public delegate void BrakeAction(float value);

    public static event BrakeAction OnBrakeServiceValueChange;

    public void BrakeServiceValueChange(float value) {
        if (OnBrakeServiceValueChange != null) {
            OnBrakeServiceValueChange(value);
        }
    }
}
