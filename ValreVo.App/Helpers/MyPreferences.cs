/*
 * Static properties persisted through Xamarin.Essentials Preferences. Each one is backed by its
 * own string key and returns a fixed default (false, 0, null or Greek) when nothing is stored.
 * Every setter reads the current value and skips the write when it is unchanged. Methods uses this
 * class as the plain-storage fallback for the auth token and as the cache for the push token, user
 * IDs, language and subscription flag.
 */
using ValreVo.App.Models;
using System;
using Xamarin.Essentials;

namespace ValreVo.App.Helpers
{
    public static class MyPreferences
    {
        /// <summary>
        /// Names the secure storage entry for the auth token. It differs from MyTokenKey, which
        /// names the plain preference fallback, so the two stores keep separate entries.
        /// </summary>
        public const string TokenKey = "app_token";
        /// <summary>
        /// Settable at runtime, unlike the domain constants that follow.
        /// </summary>
        public static string ApplicationBaseUrl { get; set; } = "https://app.portal.example";
        public const string AppDomain = "app.portal.example";
        public const string AppDomain2 = "portal.example";

        /// <summary>
        /// These strings are the persisted names. Renaming one leaves values saved under the old
        /// name unread, and the getter falls back to its default.
        /// </summary>
        const string SubscriptionSavedKey = "is_subscription_saved";
        const string IsChineseRomKey = "is_chinese_rom";
        const string CheckedForChineseRomKey = "checked_for_chinese_rom";
        const string SkipAutoStartMessageKey = "skip_auto_start_message";
        const string AutoStartMessageCounterKey = "auto_start_message_counter";
        const string LastDateShownAutoStartMessageKey = "last_date_auto_start_message";
        const string LastDateSendPushSubscriptionKey = "last_date_send_push_subscription";

        const string UserIntIDKey = "user_int_id";
        const string UserIDKey = "user_id";
        const string MyTokenKey = "my_token";
        const string LanguageSelectedKey = "is_language_selected";
        const string LanguageKey = "language_int";
        const string PushTokenKey = "push_token";

        public static bool SubscriptionSaved
        {
            get => Preferences.Get(SubscriptionSavedKey, false);
            set
            {
                if (SubscriptionSaved == value)
                    return;

                Preferences.Set(SubscriptionSavedKey, value);
            }
        }
        public static bool LanguageSelected
        {
            get => Preferences.Get(LanguageSelectedKey, false);
            set
            {
                if (LanguageSelected == value)
                    return;

                Preferences.Set(LanguageSelectedKey, value);
            }
        }
        public static int UserIntID
        {
            get => Preferences.Get(UserIntIDKey, 0);
            set
            {
                if (UserIntID == value)
                    return;

                Preferences.Set(UserIntIDKey, value);
            }
        }
        public static string UserID
        {
            // A null default means no user has been stored yet. SetRegistrationData fills it from
            // the login response.
            get => Preferences.Get(UserIDKey, null);
            set
            {
                if (UserID == value)
                    return;

                Preferences.Set(UserIDKey, value);
            }
        }
        public static string MyToken
        {
            // Methods writes it only on its secure storage failure paths: SetNewToken stores the
            // token there and ClearToken sets it to null.
            get => Preferences.Get(MyTokenKey, null);
            set
            {
                if (MyToken == value)
                    return;

                Preferences.Set(MyTokenKey, value);
            }
        }
        public static Language Language
        {
            // Stored as the enum's int value. Greek is 0 and English is 1 by declaration order, so
            // reordering the enum changes what saved values mean. With nothing stored, the getter
            // returns Greek.
            get => (Language)Preferences.Get(LanguageKey, (int)Language.Greek);
            set
            {
                if (Language == value)
                    return;

                Preferences.Set(LanguageKey, (int)value);
            }
        }

        public static bool IsChineseRom
        {
            get => Preferences.Get(IsChineseRomKey, false);
            set
            {
                if (IsChineseRom == value)
                    return;

                Preferences.Set(IsChineseRomKey, value);
            }
        }

        public static bool CheckedForChineseRom
        {
            get => Preferences.Get(CheckedForChineseRomKey, false);
            set
            {
                if (CheckedForChineseRom == value)
                    return;

                Preferences.Set(CheckedForChineseRomKey, value);
            }
        }

        public static bool SkipAutoStartMessage
        {
            get => Preferences.Get(SkipAutoStartMessageKey, false);
            set
            {
                if (SkipAutoStartMessage == value)
                    return;

                Preferences.Set(SkipAutoStartMessageKey, value);
            }
        }

        public static int AutoStartMessageCounter
        {
            get => Preferences.Get(AutoStartMessageCounterKey, 0);
            set
            {
                if (AutoStartMessageCounter == value)
                    return;

                Preferences.Set(AutoStartMessageCounterKey, value);
            }
        }

        /// <summary>
        /// Kept as a plain string that is null when never set. No date format is enforced here, so
        /// every reader must parse it the way it was written.
        /// </summary>
        public static string LastDateShownAutoStartMessage
        {
            get => Preferences.Get(LastDateShownAutoStartMessageKey, null);
            set
            {
                if (LastDateShownAutoStartMessage == value)
                    return;

                Preferences.Set(LastDateShownAutoStartMessageKey, value);
            }
        }

        /// <summary>
        /// Same string convention as LastDateShownAutoStartMessage: null until first written.
        /// </summary>
        public static string LastDateSendPushSubscription
        {
            get => Preferences.Get(LastDateSendPushSubscriptionKey, null);
            set
            {
                if (LastDateSendPushSubscription == value)
                    return;

                Preferences.Set(LastDateSendPushSubscriptionKey, value);
            }
        }

        /// <summary>
        /// Holds the last non-empty Firebase token. GetSubscriptionToken returns it when reading
        /// the live token throws.
        /// </summary>
        public static string PushToken
        {
            get => Preferences.Get(PushTokenKey, null);
            set
            {
                if (PushToken == value)
                    return;

                Preferences.Set(PushTokenKey, value);
            }
        }


    }
}
