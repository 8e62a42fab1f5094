/*
 * Hosts the site inside a HybridWebView, normally loading it through an App/Index entry URL. That
 * URL carries the language, platform, auth token, device details and push subscription data, with
 * the real destination passed as startUrl. The page keeps its own list of visited URLs from
 * Navigated events, so back navigation from web content and from the hardware button stays
 * consistent. Two one-shot flags tell a back navigation apart from a new page. Facebook and Apple
 * sign-in run natively, exchange the result through IAppService, and then load the signed-in entry
 * URL or a registration or login page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ValreVo.App.Models;
using ValreVo.App.Helpers;
using ValreVo.App.Services;
using System.Globalization;
using ValreVo.App;
using Microsoft.AppCenter.Crashes;
using Plugin.FacebookClient;
using Xamarin.Essentials;

namespace ValreVo.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HybridWebViewPage : ContentPage
    {
        /// <summary>
        /// URLs of pages visited in the web view, oldest first. Entry URLs containing /App/Index
        /// are never stored, so the last item is the page the user sees.
        /// </summary>
        List<string> history = new List<string>();
        public IAppService AppService => DependencyService.Get<IAppService>();

        /// <summary>
        /// Set before the hardware back button calls GoBack and consumed by the next history
        /// update, which then trims the list instead of appending to it.
        /// </summary>
        bool fromGoBackAndroidButton = false;
        /// <summary>
        /// Set before GoBackFromView loads the previous URL, so the navigation that load causes is
        /// not appended as a new entry.
        /// </summary>
        bool fromGoBackWebButton = false;

        public HybridWebViewPage(string startUrl = null)
        {
            InitializeComponent();

            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            this.BackgroundColor = Color.FromHex("030305");

            // The entry URL is built before the callbacks and the Navigated handler are wired, but
            // loading starts only when Source is set at the end.
            var uri = CreateUrl(startUrl);

            hybridWebView.RegisterFBLoginAction(data => InitFacebookRegistrationAction(data));
            hybridWebView.RegisterUpdateHistoryAction(data => UpdateHistoryUrl(data));
            hybridWebView.RegisterAppleLoginAction((model, data) => InitAppleRegistrationAction(model, data));
            hybridWebView.RegisterGoBackAction(() => GoBackFromView());
            hybridWebView.RegisterRefreshPageAction(() => RefreshPage());
            hybridWebView.Navigated += this.WebViewPage_Navigated;

            hybridWebView.Source = new UrlWebViewSource { Url = uri };
            hybridWebView.Uri = uri;
        }

        public void UpdateHistoryUrl(string newUrl)
        {
            // A null URL counts as an entry URL and is ignored, as is any /App/Index address the
            // page loads itself.
            if (newUrl?.Contains("/App/Index") ?? true)
            {
                return;
            }
            if (fromGoBackWebButton)
            {
                fromGoBackWebButton = false;
                return;
            }

            if (fromGoBackAndroidButton)
            {
                fromGoBackAndroidButton = false;
                if (history.Count > 0) //this should not happen if !CanGoBack, but we need to ensure it to avoid run time error
                {
                    // Example: with history [A, B], the web view goes back to A, so B is dropped
                    // and [A] remains. If the reported URL already equals the last item, the list
                    // is left unchanged.
                    if (history.LastOrDefault() != newUrl)
                    {
                        history.RemoveAt(history.Count - 1); //update last index
                    }
                    return;
                }
                else
                {
                    ShowExitOption();
                    return;
                }
            }
            else
            {
                // Repeated Navigated events for the same page add no duplicates, but a URL seen
                // earlier is appended again: [A, B] followed by a visit to A gives [A, B, A].
                if (history.Any() && history.LastOrDefault() == newUrl)
                {
                    return;
                }
                history.Add(newUrl);
            }
        }

        public void WebViewPage_Navigated(object sender, WebNavigatedEventArgs e)
        {
            UpdateHistoryUrl(e.Url);
        }

        protected override async void OnAppearing()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                var currentLanguage = MyPreferences.Language;
                await this.DisplayAlert(Localization.Translations["NoInternet.Title." + currentLanguage], Localization.Translations["NoInternet.Message." + currentLanguage], "OK");
                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
            }
            base.OnAppearing();
        }

        public bool GoBackFromView()
        {
            // Needs at least two entries. With [A, B, C] it loads B directly, not through
            // CreateUrl, and the list becomes [A, B]; with one entry or none it offers to close
            // the app.
            if (history.Count > 1)
            {
                fromGoBackWebButton = true;
                var newUrl = history[history.Count - 2];
                hybridWebView.Source = new UrlWebViewSource { Url = newUrl };
                hybridWebView.Uri = newUrl;
                history.RemoveAt(history.Count - 1);
            }
            else
            {
                ShowExitOption();
            }
            return true;
        }

        protected override bool OnBackButtonPressed()
        {
            // Uses the web view's own back stack; UpdateHistoryUrl trims the page history when the
            // resulting navigation arrives.
            if (hybridWebView.CanGoBack)
            {
                fromGoBackAndroidButton = true;
                hybridWebView.GoBack();
                return true;
            }
            // Back is always reported as handled, so leaving the app goes through the confirmation
            // dialog.
            ShowExitOption();
            return true;
        }

        public void ShowExitOption()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var currentLanguage = MyPreferences.Language;
                // Texts are looked up by a key followed by the stored language code, for example
                // CloseApp.Message. plus the language.
                bool answer = await this.DisplayAlert("ValreVo", Localization.Translations["CloseApp.Message." + currentLanguage], Localization.Translations["Yes." + currentLanguage], Localization.Translations["No." + currentLanguage]);
                if (answer)
                {
                    System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                }
            });
        }

        public void InitFacebookRegistrationAction(string returnUrl = null)
        {
            // Marks the coming navigation as driven by code, so an iOS resume after the native
            // login screen does not refresh over the result.
            App.fromCustomUrl = true;
            MainThread.BeginInvokeOnMainThread(async () => await InitFacebookRegistration(returnUrl));
        }
        public void InitAppleRegistrationAction(AppleLoginModel model, string returnUrl = null)
        {
            App.fromCustomUrl = true;
            MainThread.BeginInvokeOnMainThread(async () => await InitAppleRegistration(model, returnUrl));
        }

        public async Task InitAppleRegistration(AppleLoginModel model, string returnUrl = null)
        {
            var response = await this.AppService.TryLoginWithAppleId(model);
            string uri;
            // On success the entry URL is reloaded with the new token. A registration id sends the
            // user to finish Apple registration, and anything else falls back to the site login
            // page with the return URL encoded.
            if (response.success)
            {
                uri = CreateUrl(returnUrl, response.token);
            }
            else if (response.registrationGuid.HasValue)
            {
                uri = $"{MyPreferences.ApplicationBaseUrl}/Account/AppleAppRegister?language={MyPreferences.Language}&userId={response.registrationGuid}&returnurl={WebUtility.UrlEncode(returnUrl)}";
            }
            else
            {
                uri = $"{MyPreferences.ApplicationBaseUrl}/Account/Login?returnUrl={WebUtility.UrlEncode(returnUrl)}";
            }
            hybridWebView.Source = new UrlWebViewSource { Url = uri };
            hybridWebView.Uri = uri;
        }

        public async Task InitFacebookRegistration(string returnUrl = null)
        {
            var loginResponse = await CrossFacebookClient.Current.LoginAsync(new string[] { "public_profile", "email", "user_friends" }, FacebookPermissionType.Read);
            // A cancelled or failed Facebook login leaves the web view where it was.
            if (loginResponse.Status == FacebookActionStatus.Completed)
            {
                var response = await this.AppService.TryLoginWithFacebookToken(CrossFacebookClient.Current.ActiveToken, CrossFacebookClient.Current.ActiveUserId);
                string uri;
                if (response.success)
                {
                    uri = CreateUrl(returnUrl, response.token);
                }
                else if (response.registrationGuid.HasValue)
                {
                    uri = $"{MyPreferences.ApplicationBaseUrl}/Account/FbAppRegister?language={MyPreferences.Language}&userId={response.registrationGuid}&returnurl={WebUtility.UrlEncode(returnUrl)}";
                }
                else
                {
                    uri = $"{MyPreferences.ApplicationBaseUrl}/Account/Login?language={MyPreferences.Language}&returnUrl={WebUtility.UrlEncode(returnUrl)}";
                }
                hybridWebView.Source = new UrlWebViewSource { Url = uri };
                hybridWebView.Uri = uri;
            }
        }

        string CreateUrl(string startUrl = null, string token = null)
        {
            // Without an explicit token the stored one is used; if there is none, the URL carries
            // only the language, the platform and startUrl.
            if (string.IsNullOrEmpty(token))
            {
                token = this.AppService.TryGetToken();
            }
            string encodedUrl = MyPreferences.ApplicationBaseUrl;

            encodedUrl += $"/App/Index?lang={MyPreferences.Language}";
            if (Device.RuntimePlatform == Device.iOS)
            {
                encodedUrl += "&isAppleApp=true";
            }
            if (!string.IsNullOrEmpty(token))
            {
                // Example on iOS with language en and token t:
                // base/App/Index?lang=en&isAppleApp=true&thetoken=t&device_name=…&device_model=…,
                // followed by any subscription parameters and startUrl.
                encodedUrl += "&thetoken=" + token;

                encodedUrl += "&device_name=" + WebUtility.UrlEncode(DeviceInfo.Name);
                encodedUrl += "&device_model=" + WebUtility.UrlEncode(DeviceInfo.Model);

                // This is read before ShouldSendPushSubscription runs and possibly sets the flag,
                // so needSaveSub and sub_token can appear together in the same URL.
                if (!MyPreferences.SubscriptionSaved)
                {
                    encodedUrl += "&needSaveSub=true";
                }
                // This call has a side effect: a true result records today as the send date.
                if (ShouldSendPushSubscription())
                {
                    var subscriptionToken = Methods.GetSubscriptionToken();
                    if (!string.IsNullOrEmpty(subscriptionToken))
                    {
                        encodedUrl += "&sub_token=" + subscriptionToken;
                        encodedUrl += "&platform=" + Device.RuntimePlatform;
                    }
                }
            }
            // An empty start path becomes an unencoded /; any other path is URL encoded, so
            // /Shop?id=3 becomes %2FShop%3Fid%3D3.
            encodedUrl += "&startUrl=" + (string.IsNullOrEmpty(startUrl) ? "/" : WebUtility.UrlEncode(startUrl));
            return encodedUrl;
        }
        public bool ChangeURL(string urlString)
        {
            // Going through CreateUrl keeps the token and subscription data current; history is
            // updated later from the Navigated event.
            var uri = CreateUrl(urlString);
            hybridWebView.Uri = uri;
            hybridWebView.Source = new UrlWebViewSource { Url = uri };
            return true;
        }

        public bool RefreshPage()
        {
            string url = null;
            try
            {
                var lastUrl = history?.LastOrDefault();
                if (!string.IsNullOrEmpty(lastUrl))
                {
                    var absoluteUrl = new Uri(lastUrl, UriKind.RelativeOrAbsolute);
                    url = absoluteUrl.PathAndQuery + absoluteUrl.Fragment;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            var uri = CreateUrl(url);
            hybridWebView.Uri = uri;
            hybridWebView.Source = new UrlWebViewSource { Url = uri };
            return true;
        }

        /// <summary>
        /// Returns true at most once per 10 days for a signed-in user with a push token, and on the
        /// first launch of each build; a true result records today's date.
        /// </summary>
        bool ShouldSendPushSubscription()
        {
            // With no signed-in user the saved flag is reset, so the next signed-in entry URL asks
            // the site to save the subscription.
            if (string.IsNullOrEmpty(MyPreferences.UserID))
            {
                MyPreferences.SubscriptionSaved = false;
                return false;
            }
            // The first launch of a new build skips the date check.
            if (!VersionTracking.IsFirstLaunchForCurrentBuild)
            {
                // The date is stored as MM/dd/yyyy in the invariant culture, which is also the
                // pattern the d format parses. Example: a send 4 days ago gives 4, which is under
                // 10, so nothing is sent; 10 or more days falls through.
                var lastdate = MyPreferences.LastDateSendPushSubscription;
                if (!string.IsNullOrEmpty(lastdate))
                {
                    try
                    {
                        var lastDateTime = DateTime.ParseExact(lastdate, "d", CultureInfo.InvariantCulture);
                        var diff_in_days = (DateTime.Now.Date - lastDateTime).Days;
                        if (diff_in_days < 10) //send subs confirmation once every 10 days unless app version is changed
                        {
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        // An unreadable stored date is reported and treated as due, so the
                        // subscription is sent.
                        Crashes.TrackError(e);
                    }
                }
            }
            // Saving here assumes the push data is sent with the URL being built now, so with no
            // push token yet nothing is recorded.
            if (string.IsNullOrEmpty(Methods.GetSubscriptionToken()))
            {
                return false;
            }
            MyPreferences.SubscriptionSaved = true;
            MyPreferences.LastDateSendPushSubscription = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            return true;
        }
    }
}
