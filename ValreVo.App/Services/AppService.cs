/*
 * Talks to the app's server for Facebook and Apple sign-in and for sending the device's push
 * token, using RestSharp against MyPreferences.ApplicationBaseUrl. Both login methods post device
 * details with the push token. On a successful reply they pass it to HandleAuthResponse, which
 * writes user ids, the subscription flag and the auth token into shared preferences, and then log
 * a user_logged_in event. Subscribe and unsubscribe share one private method; a null user id makes
 * it post without writing any preference.
 */
using ValreVo.App.Helpers;
using ValreVo.App.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace ValreVo.App.Services
{
    public class AppService : IAppService
    {
        public string TryGetToken()
        {
            try
            {
                // Blocks on the token task. A null or empty token and any exception both end in
                // null, and exceptions are reported to Crashes.
                string token = Methods.GetToken().Result;
                if (!string.IsNullOrEmpty(token))
                    return token;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        public async Task<AuthResponse> TryLoginWithFacebookToken(string fbToken, string userid)
        {
            // The Language preference is sent as its enum name, and the push token may be empty if
            // none has been obtained yet.
            AuthCookieRequest data = new AuthCookieRequest
            {
                fb_token = fbToken,
                fb_user_id = userid,
                lang = MyPreferences.Language.ToString(),
                device_model = DeviceInfo.Model,
                device_name = DeviceInfo.Name,
                platform = Device.RuntimePlatform,
                push_subscription = Methods.GetSubscriptionToken()
            };
            using RestClient client = new RestClient(MyPreferences.ApplicationBaseUrl);
            RestRequest request = new RestRequest("/App/FBLoginWithDetails", Method.Post);
            request.AddJsonBody(data);
            RestResponse<AuthResponse> response = await client.ExecuteAsync<AuthResponse>(request);
            // State changes and the analytics event happen only for a successful transport with a
            // parsed body whose success flag is true. user_int_id is sent empty when the server
            // gives no id.
            if (response.IsSuccessful && response.Data != null && response.Data.success)
            {
                HandleAuthResponse(response.Data);

                Analytics.TrackEvent("user_logged_in", new Dictionary<string, string>
                {
                    { "user_int_id",  response.Data.userIntID.HasValue ? response.Data.userIntID.Value.ToString() : string.Empty},
                    { "method",  "facebook"}
                });
            }
            // Returned whatever the outcome, so callers must handle a null Data as well as a reply
            // whose success is false.
            return response.Data;
        }

        public async Task<AuthResponse> TryLoginWithAppleId(AppleLoginModel model)
        {
            // Writes device, platform, language and push token into the caller's model before
            // posting, so the caller's object keeps these values afterwards.
            model.device_model = DeviceInfo.Model;
            model.device_name = DeviceInfo.Name;
            model.platform = Device.RuntimePlatform;
            model.lang = MyPreferences.Language.ToString();
            model.push_subscription = Methods.GetSubscriptionToken();
            using RestClient client = new RestClient(MyPreferences.ApplicationBaseUrl);
            RestRequest request = new RestRequest("/App/AppleLoginWithDetails", Method.Post);
            request.AddJsonBody(model);
            RestResponse<AuthResponse> response = await client.ExecuteAsync<AuthResponse>(request);
            if (response.IsSuccessful && response.Data != null && response.Data.success)
            {
                HandleAuthResponse(response.Data);

                Analytics.TrackEvent("user_logged_in", new Dictionary<string, string>
                {
                    {"user_int_id",  response.Data.userIntID.HasValue ? response.Data.userIntID.Value.ToString() : string.Empty},
                    { "method",  "apple"}
                });
            }
            return response.Data;
        }

        /// <summary>
        /// Stores the login result and always returns true. SubscriptionSaved is only set to true
        /// here and is never cleared, and a missing userIntID is stored as 0.
        /// </summary>
        private bool HandleAuthResponse(AuthResponse response)
        {
            if (response.pushsubscribed)
                MyPreferences.SubscriptionSaved = true;

            MyPreferences.UserIntID = response.userIntID.GetValueOrDefault();
            MyPreferences.UserID = response.userGuid;

            // The new token is saved synchronously before the caller logs the event; an empty
            // token leaves the stored one unchanged.
            if (!string.IsNullOrEmpty(response.token))
                Methods.SetNewToken(response.token).Wait();

            return true;
        }

        public bool TrySubscribeToPushNotification()
        {
            string userID = MyPreferences.UserID;
            string pushSubscription = Methods.GetSubscriptionToken();
            // Without a push token no request is made and the result is false.
            if (string.IsNullOrEmpty(pushSubscription))
                return false;

            return SubscribeToPushNotification(userID, pushSubscription);
        }

        public bool TryUnSubscribeFromPushNotification()
        {
            string pushSubscription = Methods.GetSubscriptionToken();

            // Sends the token with a null user id, so no preference is written on success. The
            // post runs even when the token is empty.
            return SubscribeToPushNotification(null, pushSubscription);
        }

        private bool SubscribeToPushNotification(string userID, string pushSubscription)
        {
            try
            {
                // Only iOS has its own endpoint; Android and every other platform use the Android
                // one.
                string mobileSubscriptionUrl = Device.RuntimePlatform switch
                {
                    Device.iOS => "/App/NewIosMobileSubscription",
                    Device.Android => "/App/NewAndroidMobileSubscription",
                    _ => "/App/NewAndroidMobileSubscription",
                };

                using RestClient client = new RestClient(MyPreferences.ApplicationBaseUrl);
                RestRequest request = new RestRequest(mobileSubscriptionUrl, Method.Post);
                // Added as request parameters, which RestSharp puts in a form body for a POST,
                // unlike the JSON bodies of the login calls.
                request.AddParameter("userID", userID);
                request.AddParameter("pushSubscription", pushSubscription);

                // Waits on the async call. Exceptions from it land in the catch and yield false.
                RestResponse<SubscriptionResponse> response = client.ExecuteAsync<SubscriptionResponse>(request).Result;
                SubscriptionResponse result = response.Data;
                if (response.IsSuccessful && result != null && result.success)
                {
                    // Only a subscription tied to a user marks the push token as saved.
                    if (!string.IsNullOrEmpty(userID))
                    {
                        MyPreferences.SubscriptionSaved = true;
                        // Stored as text with a two-digit month and day and a four-digit year. The
                        // slashes are replaced by the current culture's date separator, so
                        // anything reading this value back must expect that.
                        MyPreferences.LastDateSendPushSubscription = DateTime.Now.ToString("MM/dd/yyyy");
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return false;
        }
    }
}
