/*
 * Contract for reading a token, signing in with a Facebook token or an Apple model to get an
 * AuthResponse, and push subscription calls that return a bool.
 */
using ValreVo.App.Models;
using System.Threading.Tasks;

namespace ValreVo.App.Services
{
    public interface IAppService
    {
        string TryGetToken();
        Task<AuthResponse> TryLoginWithFacebookToken(string fbToken, string userid);
        Task<AuthResponse> TryLoginWithAppleId(AppleLoginModel model);
        bool TrySubscribeToPushNotification();
        bool TryUnSubscribeFromPushNotification();
    }
}
