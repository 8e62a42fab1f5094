// Stand-in for Plugin.FacebookClient: the sign-in dialog completes with the account the user picks on the device.
using System;
using System.Threading.Tasks;

namespace Plugin.FacebookClient
{
    public enum FacebookPermissionType
    {
        Read,
        Publish
    }

    public enum FacebookActionStatus
    {
        Canceled,
        Completed
    }

    public class FacebookResponse<T>
    {
        public FacebookActionStatus Status { get; set; }
    }

    public static class CrossFacebookClient
    {
        public static FacebookClient Current { get; } = new FacebookClient();
    }

    public class FacebookClient
    {
        /// <summary>
        /// The account the user signs in with when the dialog next shows; none cancels it.
        /// </summary>
        public string NextUserId { get; set; }

        public string ActiveToken { get; private set; }
        public string ActiveUserId { get; private set; }

        public Task<FacebookResponse<bool>> LoginAsync(string[] permissions, FacebookPermissionType permissionType)
        {
            Console.WriteLine($"[dialog] Facebook sign-in {(NextUserId == null ? "cancelled" : NextUserId)}");
            if (NextUserId == null)
            {
                return Task.FromResult(new FacebookResponse<bool> { Status = FacebookActionStatus.Canceled });
            }
            ActiveUserId = NextUserId;
            ActiveToken = Guid.NewGuid().ToString("N");
            NextUserId = null;
            return Task.FromResult(new FacebookResponse<bool> { Status = FacebookActionStatus.Completed });
        }
    }
}
