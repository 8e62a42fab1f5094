/*
 * Calls Methods.SetRegistrationData directly, without the console. Valid JSON returns "success"
 * and stores the int id, GUID, token and subscription flag. Empty or truncated JSON returns "" and
 * stores nothing. The constructor clears storage because xUnit builds a new instance for each
 * test. The assembly attribute turns off parallel runs, because every test shares the static
 * Preferences and SecureStorage.
 */
using System.Threading.Tasks;
using ValreVo.App.Helpers;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValreVo.Tests
{
    public class RegistrationDataTests
    {
        public RegistrationDataTests()
        {
            Preferences.Clear();
            SecureStorage.RemoveAll();
        }

        [Fact]
        public async Task SignInFromTheSiteStoresTheUserAndToken()
        {
            var result = Methods.SetRegistrationData("{\"success\":true,\"userIntID\":7,\"userGuid\":\"7d3f\",\"token\":\"tok-7\",\"pushsubscribed\":true}");

            Assert.Equal("success", result);
            Assert.Equal(7, MyPreferences.UserIntID);
            Assert.Equal("7d3f", MyPreferences.UserID);
            Assert.Equal("tok-7", await Methods.GetToken());
            Assert.True(MyPreferences.SubscriptionSaved);
        }

        [Theory]
        [InlineData("")]
        [InlineData("{\"userIntID\":")]
        public async Task EmptyOrMalformedDataStoresNothing(string data)
        {
            Assert.Equal("", Methods.SetRegistrationData(data));
            Assert.Null(MyPreferences.UserID);
            Assert.Null(await Methods.GetToken());
        }
    }
}
