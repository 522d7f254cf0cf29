/// <summary>
/// Rail vehicle asset type for locomotives, adding nothing to RailVehicleObject.
/// </summary>
public class LocoObject : RailVehicleObject {
}
