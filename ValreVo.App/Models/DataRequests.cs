/*
 * Payload shapes sent to the server, with lower-case property names.
 */
namespace ValreVo.App.Models
{
    /// <summary>
    /// Facebook login body built in AppService.TryLoginWithFacebookToken, which sets every field
    /// except username and password.
    /// </summary>
    public class AuthCookieRequest
    {
        public string fb_token { get; set; }
        public string fb_user_id { get; set; }
        public string lang { get; set; }
        public string device_model { get; set; }
        public string device_name { get; set; }
        public string platform { get; set; }
        public string push_subscription { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }
    /// <summary>
    /// Holds credentials and a return address for a username and password login.
    /// </summary>
    public class local_login
    {
        public string username { get; set; }
        public string password { get; set; }
        public string return_url { get; set; }
    }
    /// <summary>
    /// Carries the same device and push fields as the login bodies, but no credentials.
    /// </summary>
    public class push_subsc_data
    {
        public string lang { get; set; }
        public string device_model { get; set; }
        public string device_name { get; set; }
        public string platform { get; set; }
        public string push_subscription { get; set; }
    }
}
