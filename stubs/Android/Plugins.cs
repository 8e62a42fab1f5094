// Stand-in for the Android sides of the Firebase push and Facebook client plugins.
using System;
using System.Linq;
using Android.App;
using Android.Content;

namespace Plugin.FirebasePushNotification
{
    public static class FirebasePushNotificationManager
    {
        /// <summary>
        /// A new process gets a fresh plugin; the device keeps its push token.
        /// </summary>
        public static void Initialize(Context context, bool resetToken)
        {
            var token = CrossFirebasePushNotification.Current.Token ?? Guid.NewGuid().ToString("N");
            CrossFirebasePushNotification.Current = new FirebasePushNotification { Token = token };
        }

        /// <summary>
        /// An intent from a tapped notification carries its data as extras.
        /// </summary>
        public static void ProcessIntent(Activity activity, Intent intent)
        {
            if (intent?.Extras.Count > 0)
            {
                CrossFirebasePushNotification.Current.NotificationOpened(intent.Extras.ToDictionary(e => e.Key, e => (object)e.Value));
            }
        }
    }
}

namespace Plugin.FacebookClient
{
    public static class FacebookClientManager
    {
        public static void Initialize(Activity activity)
        {
        }

        public static void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
        }
    }
}
