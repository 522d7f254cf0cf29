/// <summary>
/// Marker shared by freight and passenger mission points, so one list can hold both.
/// </summary>
public interface IMissionPointObject {
}
