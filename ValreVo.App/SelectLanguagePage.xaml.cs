/*
 * Lets the user pick Greek or English: each button handler records the chosen language and sets a
 * selected flag in MyPreferences, then replaces the app's root page with a HybridWebViewPage
 * opened at App.startUrl.
 */
using System;
using ValreVo.App.Helpers;
using ValreVo.App.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValreVo.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectLanguagePage : ContentPage
    {
        public SelectLanguagePage()
        {
            InitializeComponent();
        }

        private void OnGreekClicked(object sender, EventArgs args)
        {
            // The work is queued on the main thread because swapping Application.Current.MainPage
            // changes the UI.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                MyPreferences.Language = Language.Greek;
                MyPreferences.LanguageSelected = true;
                // Replacing the root page discards this page, so there is no back navigation to
                // it.
                Application.Current.MainPage = new HybridWebViewPage(App.startUrl);
            });
        }

        private void OnEnglishClicked(object sender, EventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                MyPreferences.Language = Language.English;
                MyPreferences.LanguageSelected = true;
                // Same steps as the Greek handler, differing only in the stored language.
                Application.Current.MainPage = new HybridWebViewPage(App.startUrl);
            });
        }
    }
}
