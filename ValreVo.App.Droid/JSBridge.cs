/*
 * Exposes native actions to script running in the hybrid web view, which calls each method by its
 * Export name. Android runs these calls on a WebView thread, not the main thread. UI work is
 * therefore posted to the main thread. Methods that return a value instead block until the main
 * thread has produced it, through a TaskCompletionSource helper. Failures go to App Center
 * Crashes, and the value-returning calls then yield an empty string.
 */
using Android.Webkit;
using ValreVo.App.Helpers;
using Java.Interop;
using Microsoft.AppCenter.Crashes;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace ValreVo.App.Droid
{
    internal class JSBridge : Java.Lang.Object
    {
        /// <summary>
        /// Held weakly so the bridge does not keep the renderer alive; once the renderer is
        /// collected, TryGetTarget fails and the calls that act on the page do nothing.
        /// </summary>
        readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;
        public JSBridge(HybridWebViewRenderer hybridRenderer)
        {
            hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);
        }

        /// <summary>
        /// Posts the change and returns at once, so script always receives an empty string; the
        /// catch covers only the posting, since SetUserNewLanguage runs later on the main thread.
        /// </summary>
        [JavascriptInterface]
        [Export("setUserLanguage")]
        public string SetUserLanguage(string lang)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Methods.SetUserNewLanguage(lang);
                });
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
            return "";
        }

        /// <summary>
        /// The cast assumes the renderer's Element is a HybridWebView.
        /// </summary>
        [JavascriptInterface]
        [Export("goBackFromWebview")]
        public void GoBackFromWebview()
        {
            try
            {
                if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer))
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        ((HybridWebView)hybridRenderer.Element).InvokeGoBackAction();
                    });
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        /// <summary>
        /// Exposed as setRegistrationData. On the main thread it calls straight through; otherwise
        /// it blocks this thread until the main thread has run SetRegistrationData, so script gets
        /// the real result synchronously.
        /// </summary>
        [JavascriptInterface]
        [Export("setRegistrationData")]
        public string SaveRegistrationData(string data)
        {
            try
            {
                if (MainThread.IsMainThread)
                {
                    return Methods.SetRegistrationData(data);
                }
                else
                {
                    return SetRegistrationDataMainThread(data);
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
            return "";
        }

        /// <summary>
        /// Same thread pattern as SaveRegistrationData, exported as returnSubscriptionData.
        /// </summary>
        [JavascriptInterface]
        [Export("returnSubscriptionData")]
        public string ReturnPushSubscriptionData()
        {
            try
            {
                if (MainThread.IsMainThread)
                {
                    return Methods.GetPushSubscriptionData();
                }
                else
                {
                    return GetPushSubscriptionMainThread();
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
            return "";
        }

        /// <summary>
        /// Passes the return URL to the element's login action on the main thread.
        /// </summary>
        [JavascriptInterface]
        [Export("initFBLogin")]
        public void InitFBLogin(string returnUrl)
        {
            try
            {
                if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ((HybridWebView)hybridRenderer.Element).InvokeFBLoginAction(returnUrl);
                    });
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        [JavascriptInterface]
        [Export("shareUrl")]
        public void ShareUrl(string url)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Methods.ShareUri(url, "ValreVo");
                });
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        [JavascriptInterface]
        [Export("openDialer")]
        public void OpenDialer(string number)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Methods.PlacePhoneCall(number);
                });
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        /// <summary>
        /// The strings are parsed with the invariant culture, so "37.98" reads as 37.98 even under
        /// a locale that uses a decimal comma; a malformed value throws here, is tracked, and
        /// nothing is posted.
        /// </summary>
        [JavascriptInterface]
        [Export("navigate")]
        public void Navigate(string lat, string lon, string name)
        {
            try
            {
                var latitude = double.Parse(lat, CultureInfo.InvariantCulture);
                var longitude = double.Parse(lon, CultureInfo.InvariantCulture);
                Device.BeginInvokeOnMainThread(() =>
                {
                    Methods.NavigateToPlace(latitude, longitude, name);
                });
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        /// <summary>
        /// The inner try is needed because the async lambda runs after this method has returned,
        /// outside the outer catch; an invalid URL makes the Uri constructor throw there.
        /// </summary>
        [JavascriptInterface]
        [Export("openExternalApp")]
        public void OpenExternalApp(string url)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await Launcher.OpenAsync(new Uri(url));
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                });
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        /// <summary>
        /// Runs App.Logout on the calling thread, with no posting to the main thread and no error
        /// tracking.
        /// </summary>
        [JavascriptInterface]
        [Export("logout")]
        public void Logout()
        {
            App.Logout();
        }

        /// <summary>
        /// Exported under the capitalised name GetCoordinates. On the main thread it waits on
        /// GetLocation's task directly; otherwise GetLocationMainThread supplies the string.
        /// </summary>
        [JavascriptInterface]
        [Export("GetCoordinates")]
        public string GetCoordinates()
        {
            try
            {
                if (MainThread.IsMainThread)
                {
                    return Methods.GetLocation().Result;
                }
                else
                {
                    return GetLocationMainThread();
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
            return "";
        }

        [JavascriptInterface]
        [Export("userReviewApp")]
        public void UserReviewApp()
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Methods.AskForReview();
                });
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        [JavascriptInterface]
        [Export("refreshWebview")]
        public void RefreshWebview()
        {
            try
            {
                if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ((HybridWebView)hybridRenderer.Element).InvokeRefreshPageAction();
                    });
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        /// <summary>
        /// Runs the async GetLocation on the main thread and blocks the caller on the task until
        /// TrySetResult supplies the location string.
        /// </summary>
        public string GetLocationMainThread()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                tcs.TrySetResult(await Methods.GetLocation());
            });

            return tcs.Task.Result;
        }

        /// <summary>
        /// Synchronous counterpart for GetPushSubscriptionData: the caller blocks until the main
        /// thread sets the value.
        /// </summary>
        public string GetPushSubscriptionMainThread()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                tcs.TrySetResult(Methods.GetPushSubscriptionData());
            });

            return tcs.Task.Result;
        }

        public string SetRegistrationDataMainThread(string data)
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                tcs.TrySetResult(Methods.SetRegistrationData(data));
            });

            return tcs.Task.Result;
        }
    }
}
