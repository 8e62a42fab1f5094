/*
 * Event data that carries the Android View to be shown full screen.
 */
using System;
using Android.Views;

namespace ValreVo.App.Droid
{
    public class EnterFullScreenRequestedEventArgs : EventArgs
    {
        public EnterFullScreenRequestedEventArgs(View view)
        {
            View = view;
        }
        public View View { get; }
    }
}
