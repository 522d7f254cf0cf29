public static class TimeUtils {
    // "mm:ss" in whole seconds; a late (negative) time gets "-".
    public static string FormatTime1(float seconds) {
        int t = (int)System.Math.Abs(seconds);
        return string.Format("{0}{1:00}:{2:00}", seconds <= -1 ? "-" : "", t / 60, t % 60);
    }
}
