/*
 * Starts OneSignal push notifications at launch, registers an empty handler for opened
 * notifications, and shows notifications that arrive while the app is in focus.
 */
using UnityEngine;

public class Praefatus : MonoBehaviour
{
    void Start()
    {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
           .HandleNotificationOpened(HandleNotificationOpened)
           .EndInit();

        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    // Gets called when the player opens the notification.
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {

    }
}
