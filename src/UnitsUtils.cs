/// <summary>
/// Converts kilometres to miles; for example 10 km gives 6.21371.
/// </summary>
public static class UnitsUtils {
    public static float Km_to_Miles(float km) {
        return km * 0.621371f;
    }
}
