/// <summary>
/// A locomotive asset type that adds a fuel capacity to LocoObject.
/// </summary>
public class DieselLocoObject : LocoObject {
    // Gallons.
    public float fuelCapacity;
}
