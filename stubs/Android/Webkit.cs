// Stand-in for Android's web view (Android.Webkit): it fetches pages over HTTP, keeps its back list, and lets the
// page's script (the device console) call the interfaces the app adds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public interface ICustomViewCallback
        {
        }

        public virtual void OnShowCustomView(View view, ICustomViewCallback callback)
        {
        }

        public virtual void OnHideCustomView()
        {
        }
    }

    public class WebView : View
    {
        static readonly HttpClient http = new HttpClient();
        readonly List<string> backList = new List<string>();
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        WebViewClient client = new WebViewClient();
        WebChromeClient chromeClient = new WebChromeClient();

        public WebView(Context context) : base(context)
        {
            Current = this;
        }

        /// <summary>
        /// The web view last put on the screen.
        /// </summary>
        public static WebView Current { get; private set; }

        public WebSettings Settings { get; } = new WebSettings();

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void SetWebChromeClient(WebChromeClient client) => chromeClient = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => interfaces[interfaceName] = obj;

        public void RemoveJavascriptInterface(string interfaceName) => interfaces.Remove(interfaceName);

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
        }

        public bool CanGoBack() => backList.Count > 1;

        public void GoBack()
        {
            backList.RemoveAt(backList.Count - 1);
            Load(backList.Last(), false);
        }

        public void LoadUrl(string url) => Load(url, true);

        /// <summary>
        /// Fetches the page, following redirects as a browser does; a failed fetch still finishes, with the URL asked for.
        /// </summary>
        async void Load(string url, bool addToBackList)
        {
            Phone.Write("webview", $"load {url}");
            var finalUrl = url;
            try
            {
                using (var response = await http.GetAsync(url))
                {
                    finalUrl = response.RequestMessage.RequestUri.ToString();
                    Phone.Write("webview", finalUrl == url ? $"{(int)response.StatusCode}" : $"{(int)response.StatusCode} at {finalUrl}");
                }
            }
            catch (Exception e)
            {
                Phone.Write("webview", $"failed: {e.Message}");
            }
            if (addToBackList && backList.LastOrDefault() != finalUrl)
            {
                backList.Add(finalUrl);
            }
            client.OnPageFinished(this, finalUrl);
        }

        /// <summary>
        /// The page's script calls an added interface's method by its export name, off the main thread as on Android;
        /// the arguments split on spaces, the last taking the rest.
        /// </summary>
        public string CallExport(string name, string arguments)
        {
            foreach (var obj in interfaces.Values)
            {
                var method = obj.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == name);
                if (method != null)
                {
                    var count = method.GetParameters().Length;
                    var args = count == 0 ? new object[0] : (arguments ?? "").Split(new[] { ' ' }, count).Cast<object>().ToArray();
                    return method.Invoke(obj, args.Concat(Enumerable.Repeat((object)"", count - args.Length)).ToArray())?.ToString();
                }
            }
            throw new MissingMethodException($"no export {name}");
        }

        public void ShowCustomView(View view) => chromeClient.OnShowCustomView(view, null);

        public void HideCustomView() => chromeClient.OnHideCustomView();
    }
}
