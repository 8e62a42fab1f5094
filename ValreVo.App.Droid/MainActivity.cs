/*
 * Boots the app on Android. OnCreate initializes Xamarin.Essentials, Xamarin.Forms and the
 * Facebook client, then loads App, and only after that hands the launch intent to the
 * push-notification plugin and starts the power-saver intent. Later intents and results go to the
 * plugin that needs them: push intents to Firebase, activity results to the Facebook client and
 * permission results to Essentials.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Plugin.FacebookClient;
using Plugin.FirebasePushNotification;
using ValreVo.App.Helpers;

namespace ValreVo.App.Droid
{
    /// <summary>
    /// With SingleTop, a link or notification that arrives while this activity is on top goes to
    /// OnNewIntent instead of a new instance, so both OnCreate and OnNewIntent pass their intent to
    /// the push plugin.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = MyPreferences.AppDomain)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = MyPreferences.AppDomain2)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            FacebookClientManager.Initialize(this);
            LoadApplication(new App());

            FirebasePushNotificationManager.ProcessIntent(this, Intent);
            MyUtils.StartPowerSaverIntent(this);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            FirebasePushNotificationManager.ProcessIntent(this, intent);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            FacebookClientManager.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
