// Stand-in for the Android platform types the head uses (Mono.Android, AndroidX): plain classes that do on this
// machine what the phone does for the app.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public class Resource
    {
        public class Drawable
        {
            public const int IcDialogAlert = 17301543;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uriString;
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
        }
    }
}

namespace Android.Widget
{
    public class CheckBox : View
    {
        bool isChecked;

        public CheckBox(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public event EventHandler CheckedChange;

        public bool Checked
        {
            get => isChecked;
            // Raises CheckedChange on every assignment, even of the same value; Android's
            // CompoundButton notifies its listener only when the checked state changes.
            set
            {
                isChecked = value;
                CheckedChange?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatCheckBox : Android.Widget.CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context)
        {
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public PackageManager PackageManager { get; } = new PackageManager();

        /// <summary>
        /// Starts an installed component; one that is not installed throws, as on a phone.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (PackageManager.ResolveActivity(intent, PackageInfoFlags.MatchDefaultOnly) == null)
            {
                throw new ActivityNotFoundException($"No Activity found to handle {intent.Component}");
            }
            // A resolved activity is only printed here, not started as it would be on Android.
            Phone.Write("device", $"start-activity {intent.Component}");
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class ComponentName
    {
        readonly string package, cls;

        public ComponentName(string package, string cls)
        {
            this.package = package;
            this.cls = cls;
        }

        public override string ToString() => $"{package}/{cls}";
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent()
        {
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public ComponentName Component { get; private set; }
        /// <summary>
        /// Always starts as an empty dictionary, never null; Android's Intent.Extras is null until
        /// an extra is put.
        /// </summary>
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 65536
    }

    public enum LaunchMode
    {
        Multiple,
        SingleTop
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class ResolveInfo
    {
    }

    public class PackageManager
    {
        /// <summary>
        /// Finds only the components installed on this device.
        /// </summary>
        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags)
        {
            // Only the explicit component is looked up in Phone.Installed, and the flags are
            // ignored; Android's resolver also matches intents without a component by action, data
            // and category.
            return Phone.Installed.Contains($"{intent.Component}") ? new ResolveInfo() : null;
        }
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }

        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    public class Application : Context
    {
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>
    /// The host calls the Perform methods as Android runs an activity's life cycle.
    /// </summary>
    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        public void PerformDestroy() => OnDestroy();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public class AlertDialog
    {
        /// <summary>
        /// Show prints the dialog and keeps it open until the user presses a button.
        /// </summary>
        public class Builder
        {
            readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>();
            string title, message;
            View view;

            public Builder(Context context)
            {
            }

            /// <summary>
            /// The icon is ignored here; Android shows it in the dialog's title.
            /// </summary>
            public Builder SetIcon(int iconId) => this;

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                this.view = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(text, handler);

            Builder SetButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons[text] = () => handler(this, new DialogClickEventArgs());
                return this;
            }

            public AlertDialog Show()
            {
                var checkBox = view as Android.Widget.CheckBox;
                Phone.Write("dialog", $"{title} | {message?.Trim()} | {checkBox?.Text} | {string.Join(" | ", buttons.Keys)}");
                Phone.Prompt(buttons, checkBox == null ? (Action)null : () => checkBox.Checked = !checkBox.Checked, false);
                return new AlertDialog();
            }
        }
    }
}
