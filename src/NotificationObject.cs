/// <summary>
/// Data holder for one notification: text, icon, speed or signal type, an attached object and two
/// timings.
/// </summary>
public class NotificationObject
{
    public string text;
    public string icon;
    public NotificationType type;
    public object objectInstance;
    public float time;
    public float displayTime;
    public string speedLimit = string.Empty;

    public enum NotificationType
    {
        SPEED = 0,
        SEMAFOR = 1
    }
}
