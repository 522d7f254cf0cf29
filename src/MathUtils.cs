using UnityEngine;

public static class MathUtils {
    // Linear from (x0, y0) to (x1, y1), held at the end values outside [x0, x1].
    public static float Ramp(float x0, float x1, float y0, float y1, float x) {
        return y0 + (y1 - y0) * Mathf.InverseLerp(x0, x1, x);
    }
}
