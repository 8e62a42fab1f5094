/*
 * Runs a fixed script in the page each time a page finishes loading.
 */
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.Platform.Android;
using Android.Webkit;

namespace ValreVo.App.Droid
{
    internal class JavascriptWebViewClient : FormsWebViewClient
    {
        string _javascript;
        internal JavascriptWebViewClient(HybridWebViewRenderer renderer, string javascript) : base(renderer)
        {
            _javascript = javascript;
        }
        public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            // The base call comes first so Forms finishes its own handling; the null callback
            // discards the script's result.
            view.EvaluateJavascript(_javascript, null);
        }
    }
}
