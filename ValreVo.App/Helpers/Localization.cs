/*
 * Holds user-interface strings for Greek and English in one static lookup, plus a helper that
 * builds a key for it. Each key is a dotted name ending in the Language value's enum name, for
 * example NoInternet.Title.English, and maps to the text for that language. Because the key text
 * comes from the enum name, renaming a Language member changes every key built from it.
 */
using ValreVo.App.Models;
using System.Collections.Generic;

namespace ValreVo.App.Helpers
{
    public static class Localization
    {
        /// <summary>
        /// Every message shown has one entry per language. Reading a key that is not listed through
        /// the indexer throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> Translations = new Dictionary<string, string>()
        {
            {$"NoInternet.Title.{Language.Greek}", "Δεν βρέθηκε σύνδεση στο Internet" },
            {$"NoInternet.Title.{Language.English}", "No internet connection found" },
            {$"NoInternet.Message.{Language.Greek}", "Συνδέσου στο Internet και ξαναδοκίμασε!" },
            {$"NoInternet.Message.{Language.English}", "Connect to the Internet and try again!" },
            {$"CloseApp.Message.{Language.Greek}", "Θέλεις να κλείσεις την εφαρμογή;" },
            {$"CloseApp.Message.{Language.English}", "Do you want to close the application?" },
            {$"Yes.{Language.Greek}", "Ναι" },
            {$"Yes.{Language.English}", "Yes" },
            {$"No.{Language.Greek}", "Όχι" },
            {$"No.{Language.English}", "No" },
            {$"EnablePush.Title.{Language.Greek}", "Ενεργοποίηση Push Notifications" },
            {$"EnablePush.Title.{Language.English}", "Enable Push Notifications" },
            {$"EnablePush.Message.{Language.Greek}", "Πρόσθεσε το ValreVo στις εφαρμογές αυτόματης έναρξης για να λαμβάνεις ειδοποιήσεις push\n" },
            {$"EnablePush.Message.{Language.English}", "Add ValreVo to auto-start applications to receive push notifications\n" },
            {$"EnablePush.GoToSettings.{Language.Greek}", "Πήγαινε στις ρυθμίσεις" },
            {$"EnablePush.GoToSettings.{Language.English}", "Go to settings" },
            {$"EnablePush.NotNow.{Language.Greek}", "Όχι τώρα" },
            {$"EnablePush.NotNow.{Language.English}", "Not now" },
        };
    }

    public static class LocalizationKeyProvider
    {
        /// <summary>
        /// Format pattern whose {0} takes the Language value and matches the NoInternet.Title keys
        /// in Translations.
        /// </summary>
        static string NoInternet_Title = "NoInternet.Title.{0}";
        public static string NoInternetTitleMessage(Language lang)
        {
            // string.Format renders the enum by name, so English gives NoInternet.Title.English,
            // the same key the dictionary builds.
            return string.Format(NoInternet_Title, lang);
        }
    }

}
