/*
 * Offers at most one dialog per call, which sends the user to a settings screen that only some
 * devices have. StartPowerSaverIntent walks a fixed list of explicit intents and stops at the
 * first one the package manager resolves. It wires that intent to the dialog's positive button
 * through OpenAutoStartSettings. MyPreferences records whether such a screen exists, when the
 * dialog was last shown and how often. Later calls read these flags to decide whether to return
 * early.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using AndroidX.AppCompat.Widget;
using Android.Widget;
using ValreVo.App.Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Globalization;
using ValreVo.App.Models;

namespace ValreVo.App.Droid
{
    public class MyUtils
    {
        /// <summary>
        /// Order matters: only the first intent that resolves on the device is offered.
        /// </summary>
        static List<Intent> POWERMANAGER_INTENTS = new List<Intent>()
    {
        new Intent().SetComponent(new ComponentName("com.miui.securitycenter","com.miui.permcenter.autostart.AutoStartManagementActivity")),
        new Intent().SetComponent(new ComponentName("com.letv.android.letvsafe", "com.letv.android.letvsafe.AutobootManageActivity")),
        new Intent().SetComponent(new ComponentName("com.huawei.systemmanager","com.huawei.systemmanager.startupmgr.ui.StartupNormalAppListActivity")),
        new Intent().SetComponent(new ComponentName("com.huawei.systemmanager","com.huawei.systemmanager.optimize.process.ProtectActivity")),
        new Intent().SetComponent(new ComponentName("com.huawei.systemmanager","com.huawei.systemmanager.appcontrol.activity.StartupAppControlActivity")),
        new Intent().SetComponent(new ComponentName("com.coloros.safecenter","com.coloros.safecenter.permission.startup.StartupAppListActivity")),
        new Intent().SetComponent(new ComponentName("com.coloros.safecenter","com.coloros.safecenter.startupapp.StartupAppListActivity")),
        new Intent().SetComponent(new ComponentName("com.oppo.safe","com.oppo.safe.permission.startup.StartupAppListActivity")),
        new Intent().SetComponent(new ComponentName("com.iqoo.secure","com.iqoo.secure.ui.phoneoptimize.AddWhiteListActivity")),
        new Intent().SetComponent(new ComponentName("com.iqoo.secure","com.iqoo.secure.ui.phoneoptimize.BgStartUpManager")),
        new Intent().SetComponent(new ComponentName("com.vivo.permissionmanager","com.vivo.permissionmanager.activity.BgStartUpManagerActivity")),
        new Intent().SetComponent(new ComponentName("com.samsung.android.lool","com.samsung.android.sm.ui.battery.BatteryActivity")),
        new Intent().SetComponent(new ComponentName("com.htc.pitroad","com.htc.pitroad.landingpage.activity.LandingPageActivity")),
        new Intent().SetComponent(new ComponentName("com.asus.mobilemanager","com.asus.mobilemanager.autostart.AutoStartActivity")),
        new Intent().SetComponent(new ComponentName("com.asus.mobilemanager","com.asus.mobilemanager.entry.FunctionActivity")).SetData(Android.Net.Uri.Parse("mobilemanager://function/entry/AutoStart")),
        new Intent().SetComponent(new ComponentName("com.dewav.dwappmanager","com.dewav.dwappmanager.memory.SmartClearupWhiteList"))
    };

        //runs the code for huawei (and other chinese rom) dialogs
        public static void StartPowerSaverIntent(Context context)
        {
            try
            {
				// Once SkipAutoStartMessage is true, all prompting ends; it is set by the
				// checkbox, by the fifth showing, or when no intent resolves.
				if (!MyPreferences.SkipAutoStartMessage)
				{
					var checkedForChineseRom = MyPreferences.CheckedForChineseRom;
					// The date throttle applies only after a first run has marked the device.
					// Example: a dialog shown three days ago gives days 3, so the method returns;
					// a day later days is 4 and the list is walked again.
					if (checkedForChineseRom)
					{
						var lastDateStr = MyPreferences.LastDateShownAutoStartMessage;
						if (!String.IsNullOrEmpty(lastDateStr))
						{
							DateTime lastDateValue;
							try
							{
								// The "d" pattern under the invariant culture matches the
								// MM/dd/yyyy format written below; on a parse failure the error is
								// tracked and the dialog may still show.
								lastDateValue = DateTime.ParseExact(lastDateStr, "d", CultureInfo.InvariantCulture);
								var days = (DateTime.Now.Date - lastDateValue).Days;
								if (days < 4)
								{
									return;
								}
							}
							catch (Exception exc)
							{
								Crashes.TrackError(exc);
							}
						}
					}
					var isChineseRom = false;
					foreach (Intent intent in POWERMANAGER_INTENTS)
					{
						// ResolveActivity returns null when no installed activity matches, which
						// is how absent screens are skipped.
						if (context.PackageManager.ResolveActivity(intent, PackageInfoFlags.MatchDefaultOnly) != null)
						{
							AppCompatCheckBox checkBoxDialog = new AppCompatCheckBox(context);
							checkBoxDialog.Text = "Να μην εμφανιστεί ξανά";
							// By the time the user ticks the box, the counter below already
							// includes this showing. So unticking after the fifth showing still
							// leaves skipping on.
							checkBoxDialog.CheckedChange += (sender, e) =>
							{
								MyPreferences.SkipAutoStartMessage = checkBoxDialog.Checked || MyPreferences.AutoStartMessageCounter > 4;
							};
							Language userLanguage = MyPreferences.Language;
							// Show does not block, so the preference updates below run at once,
							// before the user answers.
							new Android.App.AlertDialog.Builder(context)
									.SetIcon(Android.Resource.Drawable.IcDialogAlert)
									.SetTitle(Localization.Translations[$"EnablePush.Title.{userLanguage}"])
									.SetMessage(Localization.Translations[$"EnablePush.Message.{userLanguage}"])
									.SetView(checkBoxDialog)
									.SetPositiveButton(Localization.Translations[$"EnablePush.GoToSettings.{userLanguage}"], (o, d) => { OpenAutoStartSettings(context, intent); })
									.SetNegativeButton(Localization.Translations[$"EnablePush.NotNow.{userLanguage}"], (o, d) => { })
									.Show();

							isChineseRom = true;
							MyPreferences.LastDateShownAutoStartMessage = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
							var counter = MyPreferences.AutoStartMessageCounter + 1;
							MyPreferences.AutoStartMessageCounter = counter;
							// Example: on the fifth showing the counter becomes 5, which exceeds
							// 4, so prompting stops.
							if (counter > 4)
							{
								MyPreferences.SkipAutoStartMessage = true;
							}
							// A device already marked only needs its date and counter updated; a
							// first detection also records it as having such a screen.
							if (checkedForChineseRom)
							{
								break;
							}
							MyPreferences.CheckedForChineseRom = true;
							MyPreferences.IsChineseRom = true;
							break;
						}
					}
					// When no intent resolves, the device is marked as checked and prompting is
					// switched off, so the list is never walked again.
					if (!isChineseRom)
					{
						MyPreferences.CheckedForChineseRom = true;
						MyPreferences.IsChineseRom = false;
						MyPreferences.SkipAutoStartMessage = true;
					}
				}
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }
        /// <summary>
        /// StartActivity can throw when the activity cannot be started; the error is tracked so the
        /// dialog callback does not crash.
        /// </summary>
        public static void OpenAutoStartSettings(Context context, Intent intent)
        {
            try
            {
                context.StartActivity(intent);
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }
    }
}
