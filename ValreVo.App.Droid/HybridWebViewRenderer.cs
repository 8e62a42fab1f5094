using Android.Content;
using ValreVo.App;
using ValreVo.App.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]
namespace ValreVo.App.Droid
{
    /// <summary>
    /// Gives the portal page's web view JavaScript, the page's bridge to the app ("jsBridge") and full-screen video.
    /// </summary>
    public class HybridWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Run after each page has loaded; the page calls jsBridge directly, so it adds nothing.
        /// </summary>
        const string JavascriptFunction = "";

        public HybridWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface("jsBridge");
                ((HybridWebView)e.OldElement).Cleanup();
            }
            if (e.NewElement != null)
            {
                var hybridWebView = (HybridWebView)e.NewElement;
                var chromeClient = new FullScreenEnabledWebChromeClient();
                chromeClient.EnterFullScreenRequested += (sender, args) => hybridWebView.EnterFullScreenCommand.Execute(args.View.ToView());
                chromeClient.ExitFullScreenRequested += (sender, args) => hybridWebView.ExitFullScreenCommand.Execute(null);

                Control.Settings.JavaScriptEnabled = true;
                Control.SetWebViewClient(new JavascriptWebViewClient(this, JavascriptFunction));
                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
                Control.SetWebChromeClient(chromeClient);
            }
        }
    }
}
