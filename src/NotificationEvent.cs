/*
 * Event argument that carries one decoded notification from WsockEvent.CreateEvent to
 * NotificationReceived handlers.
 */
using System;

namespace EncoderDecoder
{
    public class NotificationEvent : EventArgs
    {
        private Notifications.BaseNotification _notification;

        public Notifications.BaseNotification Notification
        {
            get { return _notification; }
            set { _notification = value; }
        }
    }
}
