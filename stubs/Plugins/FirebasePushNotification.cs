// Stand-in for Plugin.FirebasePushNotification: the token and events that Firebase hands the app.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotification Current { get; set; } = new FirebasePushNotification();
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public string Token { get; set; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; set; }
    }

    public class FirebasePushNotification
    {
        IDictionary<string, object> pendingOpened;
        EventHandler<FirebasePushNotificationDataEventArgs> onNotificationOpened;

        public string Token { get; set; }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationAction;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        /// <summary>
        /// A notification opened before the app attached its handler is held and handed to the first one.
        /// </summary>
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationOpened
        {
            add
            {
                onNotificationOpened += value;
                if (pendingOpened != null)
                {
                    var data = pendingOpened;
                    pendingOpened = null;
                    NotificationOpened(data);
                }
            }
            remove
            {
                onNotificationOpened -= value;
            }
        }

        /// <summary>
        /// This stub only prints the topic. The real plugin subscribes the device to the Firebase
        /// topic.
        /// </summary>
        public void Subscribe(string topic)
        {
            Console.WriteLine($"[push] subscribed {topic}");
        }

        public void GetUserNotificationCategories()
        {
        }

        /// <summary>
        /// Firebase issues the device a new token.
        /// </summary>
        public void RefreshToken(string token)
        {
            Token = token;
            Console.WriteLine($"[push] token {token}");
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs { Token = token });
        }

        /// <summary>
        /// The user taps a notification carrying data.
        /// </summary>
        public void NotificationOpened(IDictionary<string, object> data)
        {
            if (onNotificationOpened == null)
            {
                pendingOpened = data;
                return;
            }
            onNotificationOpened(this, new FirebasePushNotificationDataEventArgs { Data = data });
        }
    }
}
