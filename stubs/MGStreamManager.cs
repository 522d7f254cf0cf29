// Stand-in for the asset streaming manager (MGStreamManager): there is no streaming, so GetInstance() answers null.
public class MGStreamManager {
    public static MGStreamManager GetInstance() {
        return null;
    }

    public void UnloadAssets(bool all) {
    }
}
