/*
 * Tests when the auto-start dialog appears. Each case runs the app through a scripted session, on
 * a device that either has the manager component installed or lacks it, and reads the printed
 * output. Each case then checks the dialog text, the activity that gets started, or how many
 * "[dialog]" lines were printed.
 */
using System;
using System.Globalization;
using ValreVo.App.Helpers;
using Xunit;

namespace ValreVo.Tests
{
    public class AutoStartTests
    {
        const string Manager = "com.huawei.systemmanager/com.huawei.systemmanager.optimize.process.ProtectActivity";

        /// <summary>
        /// Returns an action that backdates the last-shown date by the given number of days,
        /// written as MM/dd/yyyy in the invariant culture. For example, 4 stores today's date minus
        /// four days, so the next restart sees a dialog that was shown four days ago.
        /// </summary>
        static Action ShownDaysAgo(int days) => () => MyPreferences.LastDateShownAutoStartMessage = DateTime.Now.AddDays(-days).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

        static int Dialogs(string output) => Phone.Lines(output, "[dialog]").Length;

        [Fact]
        public void LaunchAsksInTheChosenLanguageToAllowAutoStart()
        {
            // The session backdates the last showing by four days before it restarts. Answering
            // "Go to settings" on the dialog that reappears then starts the manager activity named
            // in Manager.
            var output = Phone.Run(new Script("answer Όχι τώρα", "tap 1", ShownDaysAgo(4), "restart", "answer Go to settings"), "--installed", Manager);

            Assert.Contains("[dialog] Enable Push Notifications | Add ValreVo to auto-start applications to receive push notifications | Να μην εμφανιστεί ξανά | Go to settings | Not now", output);
            Assert.Contains($"[device] start-activity {Manager}", output);
        }

        [Fact]
        public void TheDialogIsNotShownTooOftenNorOnPhonesWithoutAManager()
        {
            var spaced = Phone.Run(new Script("restart", ShownDaysAgo(3), "restart", ShownDaysAgo(4), "restart"), "--installed", Manager);
            var fifth = Phone.Run(new Script((Action)(() => MyPreferences.AutoStartMessageCounter = 4), ShownDaysAgo(30), "restart", ShownDaysAgo(30), "restart"), "--installed", Manager);
            var ticked = Phone.Run(new Script("tick", ShownDaysAgo(30), "restart"), "--installed", Manager);
            var none = Phone.Run(new Script(ShownDaysAgo(30), "restart"));

            // Two dialogs appear: one at launch, none after three days, and one after four days.
            // So a gap of three days is too short and a gap of four days is enough.
            Assert.Equal(2, Dialogs(spaced));
            // The counter starts at 4, and two restarts follow, each thirty days after the last
            // showing. Only two dialogs appear in all.
            Assert.Equal(2, Dialogs(fifth));
            // Once the check box is ticked, no dialog appears again, even thirty days later.
            Assert.Equal(1, Dialogs(ticked));
            // Without the manager component installed, no dialog appears.
            Assert.Equal(0, Dialogs(none));
            Assert.True(MyPreferences.SkipAutoStartMessage);
        }
    }
}
