/*
 * App-wide enums for web view states, languages and bridge actions. Language's declaration order
 * fixes the integers MyPreferences persists, so Greek stays 0.
 */
using System.Security.Cryptography;

namespace ValreVo.App.Models
{
    public enum WebViewCondition
    {
        ValreVo,
        Register,
        FbRegister,
        ForgotPassword,
        NewPassword
    }

    public enum Language
    {
        Greek,
        English
    }

    public enum IosBridgeActions
    {
        Logout,
        Share,
        Dialer,
        Navigate,
        External,
        Fblogin,
        Regdata,
        Applelogin,
        Goback
    }
}
