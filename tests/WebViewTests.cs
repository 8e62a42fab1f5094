/*
 * Drives the portal's web view through the console: Android and in-page back navigation, bridge
 * calls the page makes (sign-in, language, device data, share, dialer, maps, location, review,
 * refresh, logout) and full-screen video. Loads turns each "[webview] load" line into a path and
 * query. Skip(1) drops the first entry URL, so only later navigation is compared.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValreVo.App.Helpers;
using ValreVo.App.Models;
using Xunit;

namespace ValreVo.Tests
{
    public class WebViewTests
    {
        /// <summary>
        /// A bridge sign-in as user 1 with token t1. It uses the same GUID the other test files
        /// expect.
        /// </summary>
        const string SignIn = "js setRegistrationData {\"userIntID\":1,\"userGuid\":\"5b1f2c1e-0a51-4c2e-9d0b-1f6b2a7e3c01\",\"token\":\"t1\"}";

        /// <summary>
        /// The paths and queries the web view loaded, in order.
        /// </summary>
        static string[] Loads(string output) => Phone.Lines(output, "[webview] load").Select(l => new Uri(l.Substring(15)).PathAndQuery).ToArray();

        [Fact]
        public void AndroidBackStepsBackThroughTheSitesPages()
        {
            // /a then /b, then back twice reaches /b's predecessor /a and then the root. The third
            // back has no history left, so the close prompt must be the last output.
            var output = Phone.Run("tap 1\nopen /a\nopen /b\nback\nback\nback");

            Assert.Equal(new[] { "/a", "/b", "/a", "/" }, Loads(output).Skip(1));
            Assert.EndsWith("[alert] ValreVo | Do you want to close the application? | Yes | No", output.Trim());
        }

        [Fact]
        public void TheSitesBackButtonLoadsThePreviousPage()
        {
            // The in-page back steps /d to /c to the root, and a third call asks to close the app.
            // Answering No keeps it open, and history restarts from /e, so the close alert appears
            // once.
            var output = Phone.Run("tap 1\nopen /c\nopen /d\njs goBackFromWebview\njs goBackFromWebview\njs goBackFromWebview\nanswer No\nopen /e\nopen /f\njs goBackFromWebview");

            Assert.Equal(new[] { "/c", "/d", "/c", "/", "/e", "/f", "/e" }, Loads(output).Skip(1));
            Assert.Single(Phone.Lines(output, "[alert] ValreVo | Do you want to close the application?"));
        }

        [Fact]
        public void RegistrationDataFromTheSiteSignsTheAppIn()
        {
            // After the restart, the entry URL is expected to carry the stored token t1 along with
            // device data.
            var output = Phone.Run($"tap 1\n{SignIn}\nrestart");

            Assert.Contains("[bridge] setRegistrationData -> success", output);
            Assert.StartsWith("/App/Index?lang=English&thetoken=t1&device_name=", Loads(output).Last());
            Assert.Contains("&device_model=", Loads(output).Last());
        }

        [Fact]
        public void SubscriptionDataDescribesTheDevice()
        {
            var output = Phone.Run("tap 1\njs returnSubscriptionData");

            // The JSON keys are expected in this exact order, each value non-empty.
            Assert.Matches("\\[bridge\\] returnSubscriptionData -> \\{\"lang\":\"English\",\"device_model\":\"[^\"]+\",\"device_name\":\"[^\"]+\",\"platform\":\"Android\",\"push_subscription\":\"[^\"]+\"\\}", output);
        }

        [Fact]
        public void TheSiteSetsTheLanguage()
        {
            // Each Action reads the language at that point of the script. The expected values end
            // on Greek after the En and Fr calls.
            var languages = new Language[3];
            Phone.Run(new Script(
                "tap 2", "js setUserLanguage En", (Action)(() => languages[0] = MyPreferences.Language),
                "js setUserLanguage Gr", (Action)(() => languages[1] = MyPreferences.Language),
                "js setUserLanguage En", "js setUserLanguage Fr", (Action)(() => languages[2] = MyPreferences.Language)));

            Assert.Equal(new[] { Language.English, Language.Greek, Language.Greek }, languages);
            Assert.True(MyPreferences.LanguageSelected);
        }

        [Fact]
        public void TheSiteReachesTheDevicesShareDialerMapsAndBrowser()
        {
            // Valid calls come first. Then a dialer call without a number, a non-URL and a
            // non-numeric latitude are expected to report ArgumentNullException,
            // UriFormatException and FormatException as caught crashes, not unhandled ones. The
            // final share shows the bridge still works afterwards.
            var output = Phone.Run("tap 1\njs shareUrl https://app.portal.example/p\njs openDialer 2101234567\njs navigate 37.9715 23.7257 Acropolis Museum\njs openExternalApp https://maps.example/x\njs openDialer\njs openExternalApp not a url\njs navigate x 23.7257 Museum\njs shareUrl https://app.portal.example/q");

            Assert.Contains("[device] share ValreVo: https://app.portal.example/p", output);
            Assert.Contains("[device] dial 2101234567", output);
            Assert.Contains("[device] map 37.9715,23.7257 Acropolis Museum", output);
            Assert.Contains("[device] open https://maps.example/x", output);
            Assert.Contains("[crash] ArgumentNullException", output);
            Assert.Contains("[crash] UriFormatException", output);
            Assert.Contains("[crash] FormatException", output);
            Assert.DoesNotContain("[crash] unhandled", output);
            Assert.Contains("[device] share ValreVo: https://app.portal.example/q", output);
        }

        [Fact]
        public void CoordinatesAreTheLastKnownLocation()
        {
            // With --location the result is lon then lat; without it the result is empty.
            var located = Phone.Run("tap 1\njs GetCoordinates", "--location", "37.97,23.72");
            var unknown = Phone.Run("tap 1\njs GetCoordinates");

            Assert.Contains("[bridge] GetCoordinates -> {\"lon\":\"23.72\",\"lat\":\"37.97\"}", located);
            // Removing "\r" makes the check for an empty result independent of line endings.
            Assert.Contains("[bridge] GetCoordinates -> \n", unknown.Replace("\r", ""));
        }

        [Fact]
        public void TheSiteAsksTheStoreForAReview()
        {
            Assert.Contains("[device] review", Phone.Run("tap 1\njs userReviewApp"));
        }

        [Fact]
        public void RefreshReloadsTheCurrentPageThroughAnEntryUrl()
        {
            // The refresh goes through the entry URL and carries the current path and query
            // encoded as startUrl.
            var output = Phone.Run("tap 1\nopen /p?q=1\njs refreshWebview");

            Assert.EndsWith("&startUrl=%2Fp%3Fq%3D1", Loads(output).Last());
        }

        [Fact]
        public void FacebookSignInFromThePage()
        {
            // Each "facebook" line sets the account the next initFBLogin receives. The known
            // account opens the entry URL signed in, and the unknown one opens FbAppRegister with
            // a fresh GUID. The last initFBLogin has no account and is cancelled, so three loads
            // in all.
            var output = Phone.Run("tap 1\nfacebook fb-anna\njs initFBLogin /return\nfacebook fb-nobody\njs initFBLogin /return?a=1&b=2\njs initFBLogin /return");
            var loads = Loads(output);

            Assert.Matches("^/App/Index\\?lang=English&thetoken=[0-9a-f]{32}&.*&startUrl=%2Freturn$", loads[1]);
            Assert.Equal("5b1f2c1e-0a51-4c2e-9d0b-1f6b2a7e3c01", MyPreferences.UserID);
            Assert.Contains("[analytics] user_logged_in user_int_id=1 method=facebook", output);
            Assert.Matches("^/Account/FbAppRegister\\?language=English&userId=[-0-9a-f]{36}&returnurl=%2Freturn%3Fa%3D1%26b%3D2$", loads[2]);
            Assert.Equal(3, loads.Length);
            Assert.DoesNotContain("[webview] load", output.Substring(output.IndexOf("Facebook sign-in cancelled")));
        }

        [Fact]
        public async Task LogoutClearsTheUserAndDetachesThePushToken()
        {
            // After logout, the user, token and subscription flag are cleared. Token T4 is posted
            // again with an empty userID.
            var output = Phone.Run($"tap 1\n{SignIn}\npush-token T4\njs logout");

            Assert.Null(MyPreferences.UserID);
            Assert.Null(await Methods.GetToken());
            Assert.False(MyPreferences.SubscriptionSaved);
            Assert.Contains("[portal] POST /App/NewAndroidMobileSubscription userID=&pushSubscription=T4 -> {\"success\":true}", output);
        }

        [Fact]
        public void FullScreenVideoShowsAloneOverThePortal()
        {
            var output = Phone.Run("tap 1\nfullscreen\nexit-fullscreen");

            var screens = Phone.Lines(output, "[screen]");
            // Skip(2) drops the language and portal pages. Full screen shows only the native view,
            // then the portal returns without a new load.
            Assert.Equal(new[] { "[screen] ContentPage: NativeViewWrapper", "[screen] HybridWebViewPage: HybridWebView" }, screens.Skip(2));
            Assert.Single(Loads(output));
        }
    }
}
