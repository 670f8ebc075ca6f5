namespace Zenvodor.Common.Services.Game.Notifications
{
    /// <summary>
    /// Where the app's push service finds the engine that asked for push notifications, and where
    /// the app puts its push sender ids.
    /// </summary>
    public static class NotificationsContext
    {
        public static NotificationEngine Engine { get; set; }

        public static string[] SenderIds { get; set; }
    }
}
