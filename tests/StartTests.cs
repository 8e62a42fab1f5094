/*
 * Checks startup: the language page on first launch, storing the language on a flag tap, skipping
 * the page on a later launch, deep links, the offline alert, the close prompt and notification
 * taps. Every check searches the console text Phone.Run returns.
 */
using System.Linq;
using ValreVo.App.Helpers;
using ValreVo.App.Models;
using Xunit;

namespace ValreVo.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchShowsTheLanguagePageWithBothFlags()
        {
            var output = Phone.Run("");

            Assert.Contains("[screen] SelectLanguagePage: 1. Image ValreVo.App.Images.en_futuristic.png 69 bytes, 2. Image ValreVo.App.Images.gr_futuristic.png 69 bytes", output);
        }

        [Theory]
        [InlineData(1, Language.English)]
        [InlineData(2, Language.Greek)]
        public void TappingAFlagStoresTheLanguageAndOpensThePortal(int flag, Language language)
        {
            // Flag 1 is English and flag 2 is Greek, in the order the images appear on the
            // language page. Here startUrl is a plain "/", while link paths appear URL-encoded.
            var output = Phone.Run($"tap {flag}");

            Assert.Equal(language, MyPreferences.Language);
            Assert.True(MyPreferences.LanguageSelected);
            Assert.Contains("[screen] HybridWebViewPage", output);
            Assert.Contains($"/App/Index?lang={language}&startUrl=/", output);
        }

        [Fact]
        public void LaunchedAgainWithALanguageStoredOpensThePortal()
        {
            var output = Phone.Run("tap 1\nrestart");

            // Splitting on the marker and subtracting one counts its occurrences: one portal page
            // for each launch.
            Assert.Equal(2, output.Split("[screen] HybridWebViewPage").Length - 1);
            Assert.DoesNotContain("SelectLanguagePage", output.Substring(output.IndexOf("[screen] HybridWebViewPage")));
        }

        [Fact]
        public void PortalLinksOpenThePortalAtTheirPath()
        {
            // The link is given as a launch option, so the language page must still come first
            // (the first assertion). The second run sends the link while the app is running to
            // another host, and only the path is expected to be kept.
            var launched = Phone.Run("tap 2", "--link", "https://app.portal.example/a/b?c=1");
            var running = Phone.Run("tap 2\nlink https://portal.example/d");

            Assert.True(launched.IndexOf("[screen] SelectLanguagePage") < launched.IndexOf("startUrl=%2Fa%2Fb%3Fc%3D1"));
            Assert.Contains("/App/Index?lang=Greek&startUrl=%2Fa%2Fb%3Fc%3D1", launched);
            Assert.Contains("/App/Index?lang=Greek&startUrl=%2Fd", running);
        }

        [Fact]
        public void OfflineThePortalPageShowsTheNoInternetAlert()
        {
            var output = Phone.Run("tap 2", "--offline");

            // The alert is in Greek because flag 2 was tapped.
            Assert.Contains("[alert] Δεν βρέθηκε σύνδεση στο Internet | Συνδέσου στο Internet και ξαναδοκίμασε! | OK", output);
        }

        [Fact]
        public void BackWithNothingToGoBackToAsksToCloseTheApp()
        {
            var output = Phone.Run("tap 1\nback");

            Assert.Contains("[alert] ValreVo | Do you want to close the application? | Yes | No", output);
        }

        [Fact]
        public void TappedNotificationsWithAUrlOpenThePortalThere()
        {
            // Only the notification with a url should reload, so two loads in all: the first entry
            // URL and /x.
            var output = Phone.Run("tap 1\nnotification url=/x\nnotification kind=news");

            Assert.Contains("[push] subscribed general", output);
            Assert.EndsWith("startUrl=%2Fx", Phone.Lines(output, "[webview] load").Last());
            Assert.Equal(2, output.Split("[webview] load").Length - 1);
        }
    }
}
