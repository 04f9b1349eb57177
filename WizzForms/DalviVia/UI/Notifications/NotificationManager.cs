using ImageProcessing;

namespace DalviVia.UI.Notifications
{
    /// <summary>
    /// Shows short notices to the user in ImageSaver's notice window (the corner window that closes by itself
    /// after a few seconds or on a click). Callers may be on any thread.
    /// </summary>
    public class NotificationManager
    {
        public static NotificationManager Instance { get; } = new NotificationManager();

        public void NotifyWarn(string message, string title)
        {
            ImageSaver.ShowNotificationError(message, title);
        }
    }
}
