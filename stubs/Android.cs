// Stand-in for Android's API as .NET binds it (Mono.Android, AndroidX): what src/ and the tests call, on one simulated device.
namespace Android
{
    public static class Manifest
    {
        public static class Permission { public const string Camera = "android.permission.CAMERA", RecordAudio = "android.permission.RECORD_AUDIO"; }
    }
}
namespace Android.Graphics { }
namespace AndroidX.Core.App { }
namespace Android.OS { public class Bundle { } }
namespace Android.Runtime { public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 } }
namespace Android.Util
{
    /// <summary>
    /// Writes to standard error and returns 0, where Android writes to logcat and returns the
    /// number of bytes written.
    /// </summary>
    public static class Log { public static int Info(string tag, string msg) { Console.Error.WriteLine($"I/{tag}: {msg}"); return 0; } }
}
namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) => this.text = text;
        public static Uri Parse(string uriString) => new(uriString);
        public string? Scheme => text.IndexOf(':') is > 0 and var i ? text[..i] : null;
        public override string ToString() => text;
    }
}
namespace Android.Net.Http { public class SslError { } }
namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096 }
}
namespace Android.Views
{
    [Flags] public enum SoftInput { StateHidden = 2, AdjustResize = 16 }
    [Flags] public enum SystemUiFlags { Fullscreen = 4 }
    public enum StatusBarVisibility { }
    public class View { public StatusBarVisibility SystemUiVisibility { get; set; } }
    public enum ImportantForAutofill { Auto = 0, Yes = 1, No = 2 }
    public class Window
    {
        public SoftInput SoftInputMode { get; private set; }
        public View DecorView { get; } = new();
        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    }
}
namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }
    public interface ISharedPreferences { string? GetString(string key, string? defValue); long GetLong(string key, long defValue); ISharedPreferencesEditor Edit(); }
    public interface ISharedPreferencesEditor { ISharedPreferencesEditor PutString(string key, string? value); ISharedPreferencesEditor PutLong(string key, long value); bool Commit(); }

    public class Context
    {
        static readonly Dictionary<string, SharedPreferences> preferences = new();
        public static readonly HashSet<string> HeldPermissions = new();
        /// <summary>
        /// Ignores the mode, and every Context shares one in-memory store per name, where Android
        /// keeps preferences in a file.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            preferences.TryGetValue(name, out var p) ? p : preferences[name] = new();
        public PM.Permission CheckSelfPermission(string permission) =>
            HeldPermissions.Contains(permission) ? PM.Permission.Granted : PM.Permission.Denied;

        sealed class SharedPreferences : ISharedPreferences
        {
            readonly Dictionary<string, object?> values = new();
            public string? GetString(string key, string? defValue) => values.GetValueOrDefault(key, defValue) as string;
            public long GetLong(string key, long defValue) => values.GetValueOrDefault(key) as long? ?? defValue;
            public ISharedPreferencesEditor Edit() => new Editor(this);

            sealed class Editor(SharedPreferences preferences) : ISharedPreferencesEditor
            {
                readonly Dictionary<string, object?> changes = new();
                /// <summary>
                /// A null value is stored as null, so GetString then gives null even with a
                /// non-null default, where Android treats PutString with null as removing the key.
                /// </summary>
                public ISharedPreferencesEditor PutString(string key, string? value) { changes[key] = value; return this; }
                public ISharedPreferencesEditor PutLong(string key, long value) { changes[key] = value; return this; }
                public bool Commit()
                {
                    // Always returns true and writes nothing to disk, unlike Android's Commit.
                    foreach (var (key, value) in changes) preferences.values[key] = value;
                    return true;
                }
            }
        }
    }

    public class Intent
    {
        public const string CategoryOpenable = "android.intent.category.OPENABLE", ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public Net.Uri? Data { get; set; }
        public string? Type { get; private set; }
        public List<string> Categories { get; } = new();
        public Dictionary<string, string[]> Extras { get; } = new();
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, string[] value) { Extras[name] = value; return this; }
    }
}
namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Android.Content.Context context, string permission) => context.CheckSelfPermission(permission);
    }
}
namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;

    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public Views.SoftInput WindowSoftInputMode { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; private set; } = null!;
        protected Application(IntPtr handle, Runtime.JniHandleOwnership ownership) => Context = this;
        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        public Views.Window Window { get; } = new();
        public (string[] Permissions, int RequestCode)? PermissionsAsked { get; private set; }
        public (Intent Intent, int RequestCode)? StartedForResult { get; private set; }

        internal void Create(Android.OS.Bundle? savedInstanceState) => OnCreate(savedInstanceState);
        protected virtual void OnCreate(Android.OS.Bundle? savedInstanceState) { }

        /// <summary>
        /// Only records the request; no dialog appears until AnswerPermissions plays the user's
        /// answer.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => PermissionsAsked = (permissions, requestCode);
        // The user answers the permission dialog.
        public void AnswerPermissions(bool grant)
        {
            var (permissions, requestCode) = PermissionsAsked!.Value;
            PermissionsAsked = null;
            if (grant) HeldPermissions.UnionWith(permissions);
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => CheckSelfPermission(p)).ToArray());
        }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>
        /// Only records the intent; no activity starts until FinishStartedActivity returns its
        /// result.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => StartedForResult = (intent, requestCode);
        // The started activity (the file picker) returns.
        public void FinishStartedActivity(Result resultCode, Intent? data)
        {
            var requestCode = StartedForResult!.Value.RequestCode;
            StartedForResult = null;
            OnActivityResult(requestCode, resultCode, data);
        }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent? data) { }
    }
}
