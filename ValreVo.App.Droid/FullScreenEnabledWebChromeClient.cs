using System;
using Android.Views;
using Android.Webkit;

namespace ValreVo.App.Droid
{
    /// <summary>
    /// Turns the web view's request to show a video full screen, and to leave it, into events for the renderer.
    /// </summary>
    public class FullScreenEnabledWebChromeClient : WebChromeClient
    {
        public event EventHandler<EnterFullScreenRequestedEventArgs> EnterFullScreenRequested;
        public event EventHandler ExitFullScreenRequested;

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            EnterFullScreenRequested?.Invoke(this, new EnterFullScreenRequestedEventArgs(view));
        }

        public override void OnHideCustomView()
        {
            ExitFullScreenRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
