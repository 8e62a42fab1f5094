/*
 * Initializes the Firebase push plugin once per process, before any activity passes it intents;
 * false keeps the existing push token rather than resetting it.
 */
using System;
using Android.App;
using Android.Runtime;
using Plugin.FirebasePushNotification;

namespace ValreVo.App.Droid
{
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            FirebasePushNotificationManager.Initialize(this, false);
        }
    }
}
