// Stand-in for Android: activities, contexts, intents and the platform services that the app
// calls. Activities run on the device's one UI thread (see Device.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Newtonsoft.Json;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Tiramisu = 33
    }

    public static class Build
    {
        /// <summary>
        /// Fixed values, unlike Android, which reports the device's own maker, model and release.
        /// </summary>
        public static string Manufacturer => "DalreZa";

        public static string Model => "Device stand-in";

        public static class VERSION
        {
            public static string Release => "13";

            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public class VibrationEffect
    {
        internal long Milliseconds { get; private set; }

        /// <summary>
        /// The amplitude is ignored and not checked, unlike Android, which throws for an amplitude
        /// outside 1 to 255 other than the default amplitude.
        /// </summary>
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect { Milliseconds = milliseconds };
    }

    public class Vibrator
    {
        public void Vibrate(VibrationEffect effect)
        {
            DeviceLoop.Print($"[vibrate] {effect.Milliseconds} ms");
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string value;

        private Uri(string value)
        {
            this.value = value;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => value;
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>
        /// Any package name gives the manifest's version, unlike Android, which throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { VersionName = DeviceLoop.Manifest.VersionName };
    }
}

namespace Android.Content
{
    public class Context
    {
        public virtual Context ApplicationContext => Application.Context;

        public PackageManager PackageManager { get; } = new PackageManager();

        public string PackageName => DeviceLoop.Manifest.Package;

        /// <summary>
        /// Only "vibrator" gives a service, a new Vibrator on each call, and every other name gives
        /// null, unlike Android, which returns the matching system service.
        /// </summary>
        public object GetSystemService(string name) => name == "vibrator" ? new Vibrator() : null;
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionPick = "android.intent.action.PICK";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent(Context context, Type type)
        {
            ActivityType = type;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        internal Type ActivityType { get; set; }

        /// <summary>
        /// The view model that navigation asked the new activity to show.
        /// </summary>
        internal object ViewModel { get; set; }
    }

    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        ISharedPreferencesEditor Clear();

        bool Commit();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    /// <summary>
    /// Preferences kept as one JSON file in the app's data folder.
    /// </summary>
    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private static readonly object gate = new object();
        private readonly string path = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "shared_prefs.json");
        private readonly List<Action<Dictionary<string, string>>> edits = new List<Action<Dictionary<string, string>>>();

        private Dictionary<string, string> Read() => File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        public string GetString(string key, string defValue)
        {
            lock (gate)
            {
                return Read().TryGetValue(key, out var value) ? value : defValue;
            }
        }

        public ISharedPreferencesEditor Edit() => new SharedPreferences();

        public ISharedPreferencesEditor PutString(string key, string value) => Add(v => v[key] = value);

        public ISharedPreferencesEditor Remove(string key) => Add(v => v.Remove(key));

        public ISharedPreferencesEditor Clear() => Add(v => v.Clear());

        private ISharedPreferencesEditor Add(Action<Dictionary<string, string>> edit)
        {
            edits.Add(edit);
            return this;
        }

        /// <summary>
        /// Always returns true; a failed write throws here, unlike Android, where Commit returns
        /// false.
        /// </summary>
        public bool Commit()
        {
            lock (gate)
            {
                var values = Read();
                edits.ForEach(e => e(values));
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }
    }
}

namespace AndroidX.Preference
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new SharedPreferences();
    }
}

namespace Android.Provider
{
    public static class ContactsContract
    {
        public static class Contacts
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/contacts");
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
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public bool Exported { get; set; }

        public string Theme { get; set; }

        public string Icon { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();

        public override Context ApplicationContext => this;
    }

    public class Activity : Context
    {
        private View content;

        internal List<Dialog> Dialogs { get; } = new List<Dialog>();

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public Context BaseContext => this;

        internal View Content => content;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        internal void Create() => OnCreate(null);

        internal void Resume() => OnResume();

        internal void Pause() => OnPause();

        internal void Destroy() => OnDestroy();

        public void SetContentView(int layoutResId)
        {
            content = LayoutInflater.From(this).Inflate(layoutResId, null, false);
        }

        public T FindViewById<T>(int id) where T : View => content?.Find(id) as T;

        public void RunOnUiThread(Action action) => DeviceLoop.RunOnUiThread(action);

        public void StartActivity(Intent intent) => DeviceLoop.StartActivity(intent);

        public void Finish()
        {
            IsFinishing = true;
            DeviceLoop.Finish(this);
        }

        public void FinishAffinity() => DeviceLoop.FinishAll();
    }
}

namespace Java.Net
{
    public class InetSocketAddress
    {
        /// <summary>
        /// Resolves the host; an unknown host leaves the address unresolved.
        /// </summary>
        public InetSocketAddress(string hostname, int port)
        {
            try
            {
                var address = Dns.GetHostAddresses(hostname).FirstOrDefault();
                Address = address == null ? null : new InetAddress(address.ToString());
            }
            catch (Exception)
            {
                Address = null;
            }
        }

        /// <summary>
        /// Null while the host is unresolved.
        /// </summary>
        public InetAddress Address { get; }
    }

    public class InetAddress
    {
        internal InetAddress(string hostAddress)
        {
            HostAddress = hostAddress;
        }

        /// <summary>
        /// The address as text, such as 127.0.0.1.
        /// </summary>
        public string HostAddress { get; }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity => DeviceLoop.TopActivity;

        /// <summary>
        /// Does nothing, unlike Xamarin.Essentials, which starts tracking activities here;
        /// CurrentActivity comes from the device loop instead.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        /// <summary>
        /// Does nothing, unlike Xamarin.Essentials, which completes pending permission requests
        /// from these results.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace Microsoft.Identity.Client
{
    public static class AuthenticationContinuationHelper
    {
        /// <summary>
        /// The sign-in stand-in finishes without the browser, so there is nothing to continue.
        /// </summary>
        public static void SetAuthenticationContinuationEventArgs(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}
