using System.Collections.Generic;

public class WagonObject : RailVehicleObject {
    public List<ProductObject> products;
    // Parallel to products: cargo prefab names under Resources/Prefabs/Trains/Cargo/.
    public List<string> productPrefabsName;
    public bool isPassenger;
    // 0..100, for a passenger car.
    public float comfort;
}
