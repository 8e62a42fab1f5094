// Stand-in for the device side of Xamarin.Essentials: the members the app calls, with the package's signatures,
// working on the stand-in device. Storage lives in memory for the life of the process, as a phone's storage lives
// between launches.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            VersionTracking.Track();
        }

        /// <summary>
        /// This body is empty in the stub. In the package, this call passes the permission results
        /// on to pending permission requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    public static class Preferences
    {
        static readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

        public static bool Get(string key, bool defaultValue) => values.TryGetValue(key, out var value) ? (bool)value : defaultValue;
        public static int Get(string key, int defaultValue) => values.TryGetValue(key, out var value) ? (int)value : defaultValue;
        public static string Get(string key, string defaultValue) => values.TryGetValue(key, out var value) ? (string)value : defaultValue;

        public static void Set(string key, bool value) => values[key] = value;
        public static void Set(string key, int value) => values[key] = value;

        /// <summary>
        /// A null string removes the key, as the package does.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                values.TryRemove(key, out _);
                return;
            }
            values[key] = value;
        }

        public static void Clear() => values.Clear();
    }

    public static class SecureStorage
    {
        static readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

        public static Task<string> GetAsync(string key) => Task.FromResult(values.TryGetValue(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            values[key] = value ?? throw new ArgumentNullException(nameof(value));
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => values.TryRemove(key, out _);

        public static void RemoveAll() => values.Clear();
    }

    public static class VersionTracking
    {
        const string BuildKey = "version_tracking_launched_build";

        public static bool IsFirstLaunchForCurrentBuild { get; private set; }

        /// <summary>
        /// Called at each launch: the first launch of this build is the one that finds no record of it.
        /// </summary>
        public static void Track()
        {
            // The stub marks a build by the assembly's module version id, so every new compile
            // counts as a new build. The package marks a build by the app's build number.
            var build = typeof(VersionTracking).Assembly.ManifestModule.ModuleVersionId.ToString();
            IsFirstLaunchForCurrentBuild = Preferences.Get(BuildKey, null) != build;
            Preferences.Set(BuildKey, build);
        }
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// This stub gives the OS architecture, unlike the package, which gives the device's model
        /// name.
        /// </summary>
        public static string Model => RuntimeInformation.OSArchitecture.ToString();
        public static string Name => Environment.MachineName;
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        /// <summary>
        /// Only None or Internet can come back here, because the stub follows the Offline flag. The
        /// package can also report Unknown, Local or ConstrainedInternet.
        /// </summary>
        public static NetworkAccess NetworkAccess => Phone.Offline ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public static class MainThread
    {
        public static bool IsMainThread => Phone.IsMainThread;

        /// <summary>
        /// Runs at once on the main thread, else posts to it.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Phone.Post(action);
            }
        }
    }

    public class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            if (string.IsNullOrEmpty(request.Text) && string.IsNullOrEmpty(request.Uri))
            {
                throw new ArgumentException("Both the text and uri are invalid. Make sure to include at least one of them.");
            }
            Phone.Write("device", $"share {request.Title}: {string.Join(" ", request.Text, request.Uri).Trim()}");
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var fix = Phone.LastKnownLocation;
            return Task.FromResult(fix == null ? null : new Location(fix[0], fix[1]));
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        /// <summary>
        /// This stub only prints the coordinates and name. The package opens the device's map app.
        /// </summary>
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            Phone.Write("device", $"map {location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)} {options.Name}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            Phone.Write("device", $"dial {number}");
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Phone.Write("device", $"open {uri ?? throw new ArgumentNullException(nameof(uri))}");
            return Task.CompletedTask;
        }
    }
}
