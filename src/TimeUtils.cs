public static class TimeUtils {
    // "mm:ss", or "h:mm:ss" from an hour up; whole seconds, a late (negative) time gets "-".
    public static string FormatTime1(float seconds) {
        int t = (int)System.Math.Abs(seconds);
        string sign = seconds < 0 && t > 0 ? "-" : "";
        if (t >= 3600) {
            return string.Format("{0}{1}:{2:00}:{3:00}", sign, t / 3600, t / 60 % 60, t % 60);
        }
        return string.Format("{0}{1:00}:{2:00}", sign, t / 60, t % 60);
    }
}
