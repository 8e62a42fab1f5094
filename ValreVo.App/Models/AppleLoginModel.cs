/*
 * Request body for Apple sign-in. AppService.TryLoginWithAppleId fills the device, platform,
 * language and push token fields, then posts it as JSON using these property names.
 */
using Plugin.FacebookClient;

namespace ValreVo.App.Models
{
    public class AppleLoginModel
    {
        public string apple_user_id { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public string lang { get; set; }
        public string device_model { get; set; }
        public string device_name { get; set; }
        public string platform { get; set; }
        public string push_subscription { get; set; }
    }
}
