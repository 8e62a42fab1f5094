/*
 * Login reply from the server. When success is true, AppService stores the ids and token, and
 * marks push as saved if pushsubscribed is set.
 */
using System;

namespace ValreVo.App.Models
{
    public class AuthResponse
    {
        public bool success { get; set; }
        public int? userIntID { get; set; }
        public string userGuid { get; set; }
        public string token { get; set; }
        public bool pushsubscribed { get; set; }
        public Guid? registrationGuid { get; set; }
        public string failedmessage { get; set; }
    }
}
