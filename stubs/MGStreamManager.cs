// Stand-in for MG's asset streaming manager: there is no streaming, so GetInstance() answers null.
public class MGStreamManager {
    public static MGStreamManager GetInstance() {
        return null;
    }

    public void UnloadAssets(bool all) {
    }
}
