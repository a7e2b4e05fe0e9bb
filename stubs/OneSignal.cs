// Stand-in for the OneSignal push SDK for Unity: registration is printed with the app id and the handler
// for opened notifications is kept. No push service is reached.
using System;

public class OSNotificationOpenedResult { }

public static class OneSignal
{
    public enum OSInFocusDisplayOption { Notification }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public static OSInFocusDisplayOption inFocusDisplayType;
    internal static NotificationOpened notificationOpened;

    public static UnityBuilder StartInit(string appId) => new UnityBuilder { appId = appId };

    public class UnityBuilder
    {
        internal string appId;
        NotificationOpened opened;

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        public void EndInit()
        {
            notificationOpened = opened;
            Console.WriteLine($"OneSignal: registered for push ({appId})");
        }
    }
}
