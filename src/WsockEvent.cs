/*
 * Static events connect the socket side to the application. CreateEvent first passes the body's
 * compact JSON to one shared WSNotifier and then raises NotificationReceived. TryReconnect raises
 * Reconnecting. Handlers run synchronously on the caller's thread, and nothing is raised when no
 * handler is subscribed.
 */
namespace EncoderDecoder
{
    public class WsockEvent
    {
        private static readonly WSNotifier notifier = new WSNotifier();
        public delegate void notificationReceived(NotificationEvent notificationEvent);
        public static event notificationReceived NotificationReceived;
        public delegate void reconnecting();
        public static event reconnecting Reconnecting;

        public void CreateEvent(NotificationEvent notificationEvent)
        {
            notifier.Notify(new WSNotificationMessage(notificationEvent.Notification.body.ToString(Newtonsoft.Json.Formatting.None)));
            NotificationReceived?.Invoke(notificationEvent);
        }

        public void TryReconnect()
        {
            Reconnecting?.Invoke();
        }
    }
}
