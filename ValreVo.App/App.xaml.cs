/*
 * Sets up the app shell: it starts App Center, registers AppService with DependencyService, and
 * chooses the first page. That page is the language picker until a language has been chosen, and
 * the hybrid web page after that. The static startUrl carries the path each new HybridWebViewPage
 * opens, and GoToUrl, push notification taps and app links all set it. The static fromCustomUrl
 * flag lets a navigation started in code skip the next iOS resume refresh, so the new address is
 * not reloaded over.
 */
using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Plugin.FirebasePushNotification;
using ValreVo.App.Services;
using ValreVo.App.Helpers;
using ValreVo.App;
using Xamarin.Essentials;

namespace ValreVo.App
{
    public class App : Application
    {
        /// <summary>
        /// Path handed to the next HybridWebViewPage; GoToUrl overwrites it before choosing between
        /// changing the current page and rebuilding one.
        /// </summary>
        public static string startUrl { get; set; }
        /// <summary>
        /// Set by GoToUrl and by the page's login actions, and cleared by the first iOS OnResume
        /// that sees it, so that resume skips one refresh.
        /// </summary>
        public static bool fromCustomUrl { get; set; } = false;

        public App(string url = null)
        {
            // App Center analytics and crash reporting start before the first page is built.
            AppCenter.Start("ios=<ios-app-secret>;" +
                  "android=<android-app-secret>;",
                  typeof(Analytics), typeof(Crashes));
            // Registration must come before GoToSiteOrLogin, because the hybrid page constructor
            // resolves IAppService to build its entry URL.
            DependencyService.Register<AppService>();
            startUrl = url;
            GoToSiteOrLogin();
        }

        public static void GoToSiteOrLogin()
        {
            if (!MyPreferences.LanguageSelected)
            {
                Application.Current.MainPage = new SelectLanguagePage();
            }
            else
            {
                Application.Current.MainPage = new HybridWebViewPage(startUrl);
            }
        }

        public static void Logout()
        {
            // Clearing the saved-subscription flag makes the next signed-in entry URL ask the site
            // to save the subscription again.
            MyPreferences.UserID = null;
            MyPreferences.UserIntID = 0;
            MyPreferences.SubscriptionSaved = false;
            Methods.ClearToken();
            DependencyService.Get<IAppService>().TryUnSubscribeFromPushNotification();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            CrossFirebasePushNotification.Current.Subscribe("general");
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MyPreferences.PushToken = p.Token;
                    // Reset first so the flag stays false if the subscribe call throws, and
                    // becomes true only when that call reports success.
                    MyPreferences.SubscriptionSaved = false;
                    MyPreferences.SubscriptionSaved = DependencyService.Get<IAppService>().TrySubscribeToPushNotification();
                });
            };
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                // Only notifications that carry a url data entry navigate; the value is converted
                // to a string and routed like an app link.
                if (p.Data.ContainsKey("url"))
                {
                    GoToUrl($"{p.Data["url"]}");
                }
            };
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                CrossFirebasePushNotification.Current?.GetUserNotificationCategories();

            };
            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {

            };
            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {

            };
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes -- iOS only
            if (Device.RuntimePlatform == Device.iOS)
            {
                // A navigation started in code just before the app went to the background, such as
                // an external login, consumes the flag here so a refresh does not replace it.
                if (App.fromCustomUrl)
                {
                    App.fromCustomUrl = false;
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Application.Current?.MainPage is HybridWebViewPage hybridWebViewPage)
                    {
                        hybridWebViewPage.RefreshPage();
                    }
                    else
                    {
                        GoToSiteOrLogin();
                    }
                });
            }
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // Only the path and query are passed on, because the page builds the full address from
            // the configured base URL.
            GoToUrl(uri.PathAndQuery);
            base.OnAppLinkRequestReceived(uri);
        }

        public static void GoToUrl(string url)
        {
            // Runs on the main thread because it may swap MainPage or reload the web view. An open
            // web page keeps its history and loads the new address; otherwise the site or language
            // page is rebuilt using startUrl.
            Device.BeginInvokeOnMainThread(() =>
            {
                startUrl = url;
                if (Application.Current?.MainPage is HybridWebViewPage hybridWebViewPage)
                {
                    App.fromCustomUrl = true;
                    hybridWebViewPage.ChangeURL(url);
                }
                else
                {
                    GoToSiteOrLogin();
                }
            });
        }
    }
}
