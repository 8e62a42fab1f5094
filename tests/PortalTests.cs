/*
 * Covers the portal-facing side of the app: sending push tokens with the signed-in user, Apple
 * sign-in routing and how the /App/Index entry URL is built. Each test drives the device console
 * through Phone.Run, either with plain text lines or with a Script whose Actions run between
 * console lines, and then checks the printed lines. Phone.Run clears Preferences and SecureStorage
 * only when it starts, so stored values outlive a run. Any value that has to be checked for one
 * run is read before the next run starts, as knownSaved and userId are.
 */
using Plugin.FirebasePushNotification;
using System;
using System.Globalization;
using System.Linq;
using ValreVo.App;
using ValreVo.App.Helpers;
using ValreVo.App.Models;
using Xamarin.Forms;
using Xunit;

namespace ValreVo.Tests
{
    public class PortalTests
    {
        /// <summary>
        /// The user GUID the assertions expect for the known user with userIntID 1. It is expected
        /// both from setRegistrationData and from Apple sign-in as apple-anna.
        /// </summary>
        const string Anna = "5b1f2c1e-0a51-4c2e-9d0b-1f6b2a7e3c01";

        /// <summary>
        /// Keeps only the loads of /App/Index, so pages such as /Account/... are left out. Each
        /// element is one launch, link or reload through the entry URL, which is why the tests
        /// index into it.
        /// </summary>
        static string[] EntryUrls(string output) => Phone.Lines(output, "[webview] load").Where(l => l.Contains("/App/Index")).ToArray();

        [Fact]
        public void ANewPushTokenIsSentWithTheSignedInUser()
        {
            // The user signs in through the page's bridge, then a new push token T2 arrives; the
            // portal is expected to accept the POST made with Anna as userID.
            var known = Phone.Run($"tap 1\njs setRegistrationData {{\"userIntID\":1,\"userGuid\":\"{Anna}\",\"token\":\"t1\"}}\npush-token T2");
            // Read right away, because the next Phone.Run wipes preferences.
            var knownSaved = MyPreferences.SubscriptionSaved;
            // userIntID 9 comes with pushsubscribed true, yet the portal answers success false.
            // The assertion at the end expects the refused POST to leave SubscriptionSaved false.
            var refused = Phone.Run("tap 1\njs setRegistrationData {\"userIntID\":9,\"userGuid\":\"0f0f\",\"token\":\"t9\",\"pushsubscribed\":true}\npush-token T3");

            Assert.Contains($"[portal] POST /App/NewAndroidMobileSubscription userID={Anna}&pushSubscription=T2 -> {{\"success\":true}}", known);
            Assert.True(knownSaved);
            Assert.Contains("userID=0f0f&pushSubscription=T3 -> {\"success\":false}", refused);
            Assert.False(MyPreferences.SubscriptionSaved);
        }

        [Fact]
        public void AppleSignInOpensTheSiteSignedInRegisteringOrAtLogin()
        {
            // The Action posts to the UI thread and reaches the HybridWebView through
            // MainPage.Content. The cast only holds once "tap 1" has opened the portal page, which
            // is why each Script starts with it. The return path "/r?a=1&b=2" is expected back
            // URL-encoded as startUrl or returnurl.
            Action SignIn(AppleLoginModel model) => () => Android.OS.Phone.Post(() => ((HybridWebView)((ContentPage)Application.Current.MainPage).Content).InvokeAppleLoginAction(model, "/r?a=1&b=2"));

            var output = Phone.Run(new Script("tap 1", SignIn(new AppleLoginModel { apple_user_id = "apple-anna" })));
            var userId = MyPreferences.UserID;
            // Three more cases follow: an Apple id the portal doesn't know, a model with no id,
            // and no model at all.
            var unknown = Phone.Run(new Script("tap 1", SignIn(new AppleLoginModel { apple_user_id = "apple-nobody" })));
            var refused = Phone.Run(new Script("tap 1", SignIn(new AppleLoginModel())));
            var noModel = Phone.Run(new Script("tap 1", SignIn(null)));

            Assert.Equal(Anna, userId);
            Assert.Contains("[analytics] user_logged_in user_int_id=1 method=apple", output);
            // A known user gets a 32-hex-digit token in the entry URL, and the return path is
            // encoded at its end.
            Assert.Matches("thetoken=[0-9a-f]{32}&.*&startUrl=%2Fr%3Fa%3D1%26b%3D2$", EntryUrls(output).Last());
            Assert.Matches("/Account/AppleAppRegister\\?language=English&userId=[-0-9a-f]{36}&returnurl=%2Fr%3Fa%3D1%26b%3D2", unknown);
            Assert.Contains("/Account/Login?returnUrl=%2Fr%3Fa%3D1%26b%3D2", refused);
            // With a null model, only the first entry URL is loaded and nothing is reported as a
            // crash.
            Assert.Single(EntryUrls(noModel));
            Assert.DoesNotContain("[crash]", noModel);
        }

        [Fact]
        public void TheEntryUrlCarriesTokenDeviceAndPushDataWhenDue()
        {
            // Loads four entry URLs in order: the tap before sign-in, the "first" link after the
            // token, user and today's push date are set, the restart, and the "old" link after the
            // date is moved ten days back.
            var output = Phone.Run(new Script(
                "tap 1",
                (Action)(() =>
                {
                    Methods.SetNewToken("tok").Wait();
                    MyPreferences.UserID = Anna;
                    MyPreferences.LastDateSendPushSubscription = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                }),
                "link https://app.portal.example/first",
                "restart",
                (Action)(() => MyPreferences.LastDateSendPushSubscription = DateTime.Now.AddDays(-10).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)),
                "link https://app.portal.example/old"));
            // The push token is cleared before the first link. The entry URL is expected to lack
            // sub_token then and to carry it again after the restart.
            var late = Phone.Run(new Script(
                "tap 1",
                (Action)(() =>
                {
                    Methods.SetNewToken("tok").Wait();
                    MyPreferences.UserID = Anna;
                    CrossFirebasePushNotification.Current.Token = null;
                }),
                "link https://app.portal.example/first",
                "restart"));
            var urls = EntryUrls(output);

            Assert.Equal(4, urls.Length);
            Assert.DoesNotContain("thetoken", urls[0]);
            Assert.DoesNotContain("device_name", urls[0]);
            Assert.Contains("thetoken=tok&device_name=", urls[1]);
            Assert.Contains("&device_model=", urls[1]);
            Assert.Contains("&needSaveSub=true&sub_token=", urls[1]);
            Assert.Contains("&platform=Android&startUrl=%2Ffirst", urls[1]);
            Assert.Contains("thetoken=tok", urls[2]);
            Assert.DoesNotContain("needSaveSub", urls[2]);
            Assert.DoesNotContain("sub_token", urls[2]);
            Assert.Contains("&sub_token=", urls[3]);
            Assert.DoesNotContain("sub_token", EntryUrls(late)[1]);
            Assert.Contains("&sub_token=", EntryUrls(late)[2]);
        }
    }
}
