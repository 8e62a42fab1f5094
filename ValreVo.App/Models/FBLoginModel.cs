/*
 * Two result shapes for a Facebook login: one with user ids and an exists flag, one with a token
 * and an IsRegistered flag. In both, the registration Guid is nullable.
 */
using System;

namespace ValreVo.App.Models
{
    public class FBLoginModel
    {
        public bool success { get; set; }
        public bool exists { get; set; }
        public int? userIntID { get; set; }
        public string userGuid { get; set; }
        public Guid? registrationGuid { get; set; }

    }
    public class FBLoginResponse
    {
        public bool Success { get; set; }
        public bool IsRegistered { get; set; }
        public string Token { get; set; }
        public Guid? RegistrationGuid { get; set; }
    }
}
