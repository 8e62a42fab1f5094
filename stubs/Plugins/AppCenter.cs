// Stand-in for Microsoft.AppCenter (Analytics, Crashes): prints what would be sent to App Center.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// This body is empty in the stub. The real SDK starts the given App Center services with
        /// the app secret.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"[analytics] {name} {string.Join(" ", (properties ?? new Dictionary<string, string>()).Select(p => $"{p.Key}={p.Value}"))}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.WriteLine($"[crash] {exception.GetType().Name}: {exception.Message}");
        }
    }
}
