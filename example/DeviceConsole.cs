/*
 * Runs the app without a phone. Run turns command-line options into the shared Phone state and a
 * launch intent, starts a local PortalServer and points MyPreferences.ApplicationBaseUrl at it,
 * then launches MainActivity in Android's create, start, resume order. Handle turns each input
 * line into one Phone action, and Run waits for the phone to go idle before reading the next line,
 * so output stays in command order.
 */
using System;
using System.Globalization;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Plugin.FacebookClient;
using Plugin.FirebasePushNotification;
using ValreVo.App.Droid;
using ValreVo.App.Helpers;
using ValreVo.Portal;

namespace ValreVo.App.Example
{
    /// <summary>
    /// The host's part: launches MainActivity on the stand-in device as Android would, then feeds it the device
    /// console's events, one a line, until "quit" or the end of input.
    /// </summary>
    public static class DeviceConsole
    {
        /// <summary>
        /// Replaced by each Launch, which first destroys the one before it.
        /// </summary>
        static MainActivity activity;

        public static void Main(string[] args) => Run(args, Console.In);

        public static void Run(string[] args, TextReader input)
        {
            var launchIntent = new Intent();
            // Reset first, so a second Run in the same process starts without the offline flag,
            // location or installed apps of the previous one.
            Phone.Offline = false;
            Phone.LastKnownLocation = null;
            Phone.Installed.Clear();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--link":
                        // An option with a value takes the next argument through ++i; if that
                        // option is the last argument, this throws IndexOutOfRangeException.
                        launchIntent = LinkIntent(args[++i]);
                        break;
                    case "--offline":
                        Phone.Offline = true;
                        break;
                    case "--location":
                        var fix = args[++i].Split(',');
                        // The invariant culture keeps "." as the decimal separator on any locale:
                        // "--location 52.1,4.3" gives [52.1, 4.3].
                        Phone.LastKnownLocation = new[] { double.Parse(fix[0], CultureInfo.InvariantCulture), double.Parse(fix[1], CultureInfo.InvariantCulture) };
                        break;
                    case "--installed":
                        Phone.Installed.Add(args[++i]);
                        break;
                    default:
                        throw new ArgumentException($"unknown option {args[i]}");
                }
            }

            using (var portal = new PortalServer())
            {
                MyPreferences.ApplicationBaseUrl = portal.BaseUrl;
                Launch(launchIntent);
                string line;
                // Stops at the end of input or at "quit". Lines are trimmed, so an empty line
                // reaches Handle and is reported as nothing to do.
                while ((line = input.ReadLine()?.Trim()) != null && line != "quit")
                {
                    Handle(line);
                    Phone.WaitIdle();
                }
                // Destroyed on the phone's thread while the portal is still running, before the
                // using block disposes it.
                Phone.Run(() => activity.PerformDestroy());
            }
        }

        static void Launch(Intent intent)
        {
            Phone.Run(() =>
            {
                activity?.PerformDestroy();
                new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
                activity = new MainActivity { Intent = intent };
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            });
            Phone.WaitIdle();
        }

        static Intent LinkIntent(string url) => new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));

        static void Handle(string line)
        {
            var words = line.Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : "";
            // Commands count as done unless they can fail and report failure, and any failure
            // prints a notice: "tap 3" passes 3 to Phone.Tap, while "tap x" fails to parse.
            var done = true;
            switch (words[0])
            {
                case "tap":
                    done = int.TryParse(rest, out var n) && Phone.Tap(n);
                    break;
                case "back":
                    Phone.Post(activity.OnBackPressed);
                    break;
                case "answer":
                    done = Phone.Answer(rest);
                    break;
                case "tick":
                    done = Phone.Tick();
                    break;
                case "open":
                    // A path starting with "/" is made absolute on the portal: "open /news" loads
                    // ApplicationBaseUrl + "/news". Anything else is loaded as given.
                    Phone.Post(() => WebView.Current.LoadUrl(rest.StartsWith("/") ? MyPreferences.ApplicationBaseUrl + rest : rest));
                    break;
                case "js":
                    var call = rest.Split(' ', 2);
                    // Runs on the console thread rather than being posted, so the export's return
                    // value can be printed at once; "js name" passes an empty argument.
                    Phone.Write("bridge", $"{call[0]} -> {WebView.Current.CallExport(call[0], call.Length > 1 ? call[1] : "")}");
                    break;
                case "link":
                    // Reaches MainActivity.OnNewIntent, where the Forms base checks it for an app
                    // link and the push plugin also receives it.
                    Phone.Post(() => activity.PerformNewIntent(LinkIntent(rest)));
                    break;
                case "notification":
                    var notification = new Intent();
                    foreach (var pair in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var keyValue = pair.Split('=', 2);
                        // "a=1 b" sets a to "1" and b to "".
                        notification.Extras[keyValue[0]] = keyValue.Length > 1 ? keyValue[1] : "";
                    }
                    Phone.Post(() => activity.PerformNewIntent(notification));
                    break;
                case "push-token":
                    CrossFirebasePushNotification.Current.RefreshToken(rest);
                    break;
                case "facebook":
                    CrossFacebookClient.Current.NextUserId = rest == "" ? null : rest;
                    break;
                case "fullscreen":
                    Phone.Post(() => WebView.Current.ShowCustomView(new Android.Views.View(activity)));
                    break;
                case "exit-fullscreen":
                    Phone.Post(WebView.Current.HideCustomView);
                    break;
                case "restart":
                    Launch(new Intent());
                    break;
                default:
                    done = false;
                    break;
            }
            if (!done)
            {
                Phone.Write("console", $"nothing to do for: {line}");
            }
        }
    }
}
