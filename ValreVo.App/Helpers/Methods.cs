/*
 * Static helpers that connect the app to device services. The auth token is kept in secure
 * storage, with a plain preference as fallback. The push token, user IDs and language are cached
 * in MyPreferences, and location and device details are returned as JSON strings. Most methods
 * catch every exception, report it with Crashes.TrackError and return an empty or fallback value
 * instead of throwing. SetRegistrationData parses a login response, stores the user IDs and passes
 * the token to SetNewToken. GetPushSubscriptionData calls GetSubscriptionToken, so building the
 * payload also refreshes the cached push token.
 */
using ValreVo.App.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ValreVo.App;
using Plugin.FirebasePushNotification;
using Plugin.StoreReview;
using System.Text.Json;
using System.Collections.Generic;

namespace ValreVo.App.Helpers
{
    public static class Methods
    {
        /// <summary>
        /// Writes to secure storage. If that throws, the token goes to the plain MyToken preference
        /// instead, so GetToken can still find it.
        /// </summary>
        public static async Task SetNewToken(string token)
        {
            try
            {
                await SecureStorage.SetAsync(MyPreferences.TokenKey, token);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                MyPreferences.MyToken = token;
            } 
        }

        /// <summary>
        /// Reads secure storage first. MyToken is returned only when that read throws, so a key
        /// that is simply missing yields null rather than the fallback.
        /// </summary>
        public static async Task<string> GetToken()
        {
            try
            {
                return await SecureStorage.GetAsync(MyPreferences.TokenKey);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                return MyPreferences.MyToken;
            } 
        }

        /// <summary>
        /// The fallback preference is cleared only when removing from secure storage throws, which
        /// mirrors how SetNewToken writes it.
        /// </summary>
        public static void ClearToken()
        {
            try
            {
                SecureStorage.Remove(MyPreferences.TokenKey); 
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                MyPreferences.MyToken = null;
            }  
        }

        public static async void ShareUri(string uri, string title)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = uri,             
                Title = title
            });
        }

        public static void SetUserNewLanguage(string lang)
        {
            try
            {
                // Only "En" selects English. "Gr", any other code and null all map to Greek, the
                // same default MyPreferences.Language returns when nothing is stored.
                switch (lang)
                {
                    case "En":
                        MyPreferences.Language = Language.English;
                        break;
                    case "Gr":
                        MyPreferences.Language = Language.Greek;
                        break;
                    default:
                        MyPreferences.Language = Language.Greek;
                        break;
                }

                // Set even when the code was unknown and Greek was chosen by default.
                MyPreferences.LanguageSelected = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }        
        }

        public static string GetSubscriptionToken()
        {
            string token = null;

            try
            {
                // A non-empty token is cached so that a later call which throws can fall back to
                // it. A null or empty token is returned as is, without consulting the cache.
                token = CrossFirebasePushNotification.Current.Token;
                if (!string.IsNullOrEmpty(token))
                {
                    MyPreferences.PushToken = token;
                }

                return token;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                // If reading throws and no token was cached, token is still null and null is
                // returned below.
                string savedToken = MyPreferences.PushToken;
                if (!string.IsNullOrEmpty(savedToken)) return savedToken;
            }

            return token;
        }

        public static string SetRegistrationData(string regData)
        {         
            try
            {
                // Returns "" for empty input, a null parse result or any error, and "success" only
                // after the IDs and token are stored.
                if (string.IsNullOrEmpty(regData)) return "";

                AuthResponse rep = JsonSerializer.Deserialize<AuthResponse>(regData);

                if (rep == null) return "";

                // Only ever sets the flag to true, so a false response leaves an earlier true in
                // place.
                if(rep.pushsubscribed) MyPreferences.SubscriptionSaved = true;

                // A missing userIntID is stored as 0, which is also the preference's unset
                // default.
                MyPreferences.UserIntID = rep.userIntID ?? default(int);
                MyPreferences.UserID = rep.userGuid;

                if (!string.IsNullOrEmpty(rep.token))
                {
                    // Waits synchronously, so the token is written before the login event is
                    // tracked and "success" is returned.
                    SetNewToken(rep.token).Wait();
                }

                Analytics.TrackEvent("user_logged_in", new Dictionary<string, string> {
                    {"user_int_id", rep.userIntID?.ToString() ?? string.Empty },
                    {"method", "reg_data" }
                });

                return "success";
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return "";
        }

        public static string GetPushSubscriptionData()
        {
            try
            {
                // lang is the enum name, "Greek" or "English", not the "En"/"Gr" code that
                // SetUserNewLanguage accepts.
                push_subsc_data data = new push_subsc_data
                {
                    lang = MyPreferences.Language.ToString(),
                    device_model = DeviceInfo.Model,
                    device_name = DeviceInfo.Name,
                    platform = Device.RuntimePlatform,
                    push_subscription = GetSubscriptionToken(),
                };

                return JsonSerializer.Serialize(data);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return "";
        }

        public static async Task<string> GetLocation()
        {
            try
            {
                // Uses the last cached fix, so the result can be stale. When no fix exists,
                // location is null and "" is returned.
                Location location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    // ToString follows the current culture. In a culture with a comma decimal
                    // separator, 37,98 becomes 37.98 after the Replace, so the values use a point
                    // whatever the device culture.
                    LocationModel data = new LocationModel
                    {
                        lat = location.Latitude.ToString().Replace(",", "."),
                        lon = location.Longitude.ToString().Replace(",", ".")
                    };

                    return JsonSerializer.Serialize(data);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return "";
        }

        public static async void NavigateToPlace(double lat, double lon, string name)
        {
            var location = new Location(lat, lon);
            var options = new MapLaunchOptions { Name = name };

            await Map.OpenAsync(location, options);
        }

        public static async Task AskForReview()
        {
            try
            {
                await CrossStoreReview.Current.RequestReview(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public static void PlacePhoneCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
