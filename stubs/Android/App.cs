// Stand-in for Android.App, Android.Content, Android.OS, Android.Net and Android.Preferences:
// activities, fragments, dialogs, intents, preferences and device facts, run by Host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class Application : Context
    {
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        internal static readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        public Application(IntPtr handle, Runtime.JniHandleOwnership transfer) { }

        public static Android.Content.Context Context { get; set; }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);
    }

    public class Activity : Context
    {
        internal bool finished, resumed, created, started;
        internal readonly List<Fragment> fragments = new List<Fragment>();
        internal readonly List<Action> pendingTransactions = new List<Action>();
        internal View contentView;
        FragmentManager fragmentManager;

        public Intent Intent { get; set; }
        /// <summary>
        /// Always null here, so callers never get a focused view; Android returns the view that
        /// currently has focus, if any.
        /// </summary>
        public View CurrentFocus => null;
        public MenuInflater MenuInflater => new MenuInflater();
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);
        public View ContentView => contentView;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Forwarded to the fragments, which ask through their activity.
            foreach (var fragment in fragments.ToList()) fragment.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public void SetContentView(int layoutResID)
        {
            contentView = new LayoutInflater(this).Inflate(layoutResID, null);
        }

        public T FindViewById<T>(int id) where T : View => contentView?.FindViewById<T>(id);

        public void RunOnUiThread(Action action)
        {
            if (Host.IsUiThread) action(); else Host.Post(action);
        }

        public void Finish()
        {
            if (finished) return;
            finished = true;
            if (created) Host.Post(() => { if (Host.Stack.Contains(this)) Host.Finish(this); });
        }

        public void FinishAffinity()
        {
            foreach (var activity in Host.Stack) activity.finished = true;
            Host.Post(() => { foreach (var activity in Host.Stack.Reverse()) Host.Finish(activity); });
        }

        /// <summary>
        /// Intents other than speech recognition are simply started and no result ever comes back,
        /// whereas Android calls OnActivityResult with the request code once the started activity
        /// finishes; speech requests are only recorded in Host.SpeechRequest.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (intent.Action == Speech.RecognizerIntent.ActionRecognizeSpeech)
            {
                Host.SpeechRequest = (this, requestCode);
                Host.Print("[speech] listening: " + intent.GetStringExtra(Speech.RecognizerIntent.ExtraPrompt));
            }
            else
            {
                StartActivity(intent);
            }
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void DoCreate()
        {
            OnCreate(null);
            created = true;
            foreach (var callback in Application.Callbacks.ToList()) callback.OnActivityCreated(this, null);
            Host.Print("[activity] " + GetType().Name + " created");
            foreach (var transaction in pendingTransactions.ToList()) transaction();
            pendingTransactions.Clear();
        }

        internal void DoResume()
        {
            if (!started)
            {
                started = true;
                foreach (var callback in Application.Callbacks.ToList()) callback.OnActivityStarted(this);
            }
            resumed = true;
            OnResume();
            foreach (var callback in Application.Callbacks.ToList()) callback.OnActivityResumed(this);
            foreach (var fragment in fragments.ToList()) fragment.OnResume();
            Host.Print("[activity] " + GetType().Name + " resumed");
        }

        internal void DoPause()
        {
            foreach (var fragment in fragments.ToList()) fragment.OnPause();
            OnPause();
            resumed = false;
            foreach (var callback in Application.Callbacks.ToList()) callback.OnActivityPaused(this);
            Host.Print("[activity] " + GetType().Name + " paused");
            // Screens fill the phone, so the one paused is no longer seen either.
            started = false;
            foreach (var callback in Application.Callbacks.ToList()) callback.OnActivityStopped(this);
        }

        internal void DoDestroy()
        {
            finished = true;
            foreach (var fragment in fragments.ToList()) fragment.OnDestroy();
            OnDestroy();
            foreach (var callback in Application.Callbacks.ToList()) callback.OnActivityDestroyed(this);
            Host.Print("[activity] " + GetType().Name + " destroyed");
        }

        /// <summary>
        /// Only OnCreate, OnCreateView and, on an already resumed activity, OnResume run here;
        /// Android also calls OnAttach, OnViewCreated and OnStart. A missing container leaves the
        /// view unattached instead of throwing, as Android does when no view has that id.
        /// </summary>
        internal void AddFragment(int containerId, Fragment fragment)
        {
            fragment.Activity = this;
            fragment.containerId = containerId;
            fragments.Add(fragment);
            fragment.OnCreate(null);
            var container = contentView?.FindViewById<ViewGroup>(containerId);
            var view = fragment.OnCreateView(new LayoutInflater(this), container, null);
            fragment.View = view;
            if (view != null) container?.AddView(view);
            if (resumed) fragment.OnResume();
        }
    }

    public class Fragment : Java.Lang.Object
    {
        internal int containerId;
        public Activity Activity { get; internal set; }
        public View View { get; internal set; }
        public Content.Res.Resources Resources => Activity.Resources;

        public string GetString(int resId) => Host.GetString(resId);
        public void StartActivity(Intent intent) => Host.StartIntent(Activity, intent);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroy() { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        internal FragmentManager(Activity activity) { this.activity = activity; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
        public Fragment FindFragmentById(int id) => activity.fragments.LastOrDefault(f => f.containerId == id);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Action> operations = new List<Action>();
        internal FragmentTransaction(Activity activity) { this.activity = activity; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            operations.Add(() => activity.AddFragment(containerViewId, fragment));
            return this;
        }

        /// <summary>
        /// Records nothing here, so Back never pops the fragment and goes straight to
        /// OnBackPressed, which finishes the activity; Android would undo the transaction first.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) => this;

        /// <summary>Runs after the activity's OnCreate has returned, as on a phone.</summary>
        public int Commit()
        {
            Action run = () => operations.ForEach(o => o());
            if (activity.created) Host.Post(run); else activity.pendingTransactions.Add(run);
            return 0;
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal string title, message;
        internal Activity owner;
        internal View view;
        internal readonly List<(string label, EventHandler<DialogClickEventArgs> handler, int which)> buttons = new List<(string, EventHandler<DialogClickEventArgs>, int)>();
        public bool IsShowing => Host.Dialogs.Contains(this);
        public View ContentView => view;

        public void SetView(View view) => this.view = view;
        public void SetTitle(string title) => this.title = title;
        public void SetMessage(string message) => this.message = message;
        /// <summary>
        /// Both setters are ignored, and no dialog is ever cancelled here; on Android they decide
        /// whether Back or a tap outside closes the dialog.
        /// </summary>
        public void SetCancelable(bool flag) { }
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public void Show()
        {
            if (IsShowing) return;
            Host.Dialogs.Add(this);
            Host.Print("[dialog] " + Describe());
        }

        public void Hide() => Host.Dialogs.Remove(this);
        public void Dismiss() => Host.Dialogs.Remove(this);

        public string Describe()
        {
            var texts = new List<string>();
            if (title != null) texts.Add(title);
            if (message != null) texts.Add(message);
            var labels = buttons.Select(b => b.label).ToList();
            if (view != null)
            {
                foreach (var v in view.Descendants().Where(v => v.Visibility == ViewStates.Visible))
                {
                    if (v is Widget.Button b && !(v is Widget.CompoundButton)) labels.Add(b.Text);
                    else if (v is Widget.TextView t && !string.IsNullOrEmpty(t.Text)) texts.Add(t.Text);
                }
            }
            if (labels.Count > 0) texts.Add(string.Join(", ", labels));
            return string.Join(" | ", texts).Replace("\n", " ");
        }

        /// <summary>Presses the button with that label, as the user would.</summary>
        public bool Press(string label)
        {
            var button = buttons.FirstOrDefault(b => string.Equals(b.label, label, StringComparison.OrdinalIgnoreCase));
            if (button.label == null) return false;
            Dismiss();
            button.handler?.Invoke(this, new DialogClickEventArgs(button.which));
            return true;
        }
    }

    /// <summary>The builder both AlertDialog classes share.</summary>
    public abstract class DialogBuilder<TDialog, TBuilder> : Java.Lang.Object where TDialog : Dialog, new() where TBuilder : DialogBuilder<TDialog, TBuilder>
    {
        readonly TDialog dialog = new TDialog();
        protected DialogBuilder(Context context) { dialog.owner = context as Activity; }
        public TBuilder SetTitle(string title) { dialog.title = title; return (TBuilder)this; }
        public TBuilder SetMessage(string message) { dialog.message = message; return (TBuilder)this; }
        public TBuilder SetView(View view) { dialog.view = view; return (TBuilder)this; }
        public TBuilder SetCancelable(bool cancelable) => (TBuilder)this;
        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons.Add((text, handler, -1)); return (TBuilder)this; }
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons.Add((text, handler, -2)); return (TBuilder)this; }
        public TDialog Create() => dialog;
        public TDialog Show() { dialog.Show(); return dialog; }
    }

    public class AlertDialog : Dialog
    {
        public class Builder : DialogBuilder<AlertDialog, Builder>
        {
            public Builder(Context context) : base(context) { }
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";

        public virtual Context ApplicationContext => App.Application.Context;
        public PackageManager PackageManager => new PackageManager();
        public string PackageName => Host.PackageName;
        public Res.Resources Resources => new Res.Resources();
        public Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Host.DataDir, "files")).FullName);

        public string GetString(int resId) => Host.GetString(resId);
        public void StartActivity(Intent intent) => Host.StartIntent(this, intent);

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService: return new LayoutInflater(this);
                case InputMethodService: return new Views.InputMethods.InputMethodManager();
                case ConnectivityService: return new Net.ConnectivityManager();
                default: return null;
            }
        }
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, ClearTop = 0x4000000, NewTask = 0x10000000 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        internal readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public Type ComponentType { get; }
        public string Action { get; private set; }
        public Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        /// <summary>
        /// Both flag setters drop their flags, so ClearTop, NewTask or GrantReadUriPermission have
        /// no effect here, unlike Android, which stores them on the intent and acts on them at
        /// launch.
        /// </summary>
        public Intent SetFlags(ActivityFlags flags) => this;
        public Intent AddFlags(ActivityFlags flags) => this;
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable value) { extras[name] = value; return this; }
        public Intent PutStringArrayListExtra(string name, IList<string> value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public IList<string> GetStringArrayListExtra(string name) => extras.TryGetValue(name, out var v) ? v as IList<string> : null;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras[ExtraIntent] = target;
            chooser.extras[ExtraTitle] = title;
            return chooser;
        }

        public string Describe()
        {
            var parts = new List<string> { Action ?? "" };
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add("type=" + Type);
            foreach (var extra in extras)
            {
                string value = extra.Value is Intent inner ? "{" + inner.Describe() + "}" : Convert.ToString(extra.Value);
                parts.Add(extra.Key.Substring(extra.Key.LastIndexOf('.') + 1).ToLowerInvariant() + "=" + value);
            }
            return string.Join(" ", parts);
        }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        float GetFloat(string key, float defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
        bool Commit();
    }

    /// <summary>Preferences kept in memory and written in Android's XML format on Apply/Commit.</summary>
    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        internal static SharedPreferences Current;
        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, object> pending = new Dictionary<string, object>();

        internal static SharedPreferences Open()
        {
            string file = Path.GetFullPath(Path.Combine(Host.DataDir, "shared_prefs", Host.PackageName + "_preferences.xml"));
            if (Current == null || Current.file != file) Current = new SharedPreferences(file);
            return Current;
        }

        SharedPreferences(string file)
        {
            this.file = file;
            if (!File.Exists(file)) return;
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                string key = (string)e.Attribute("name"), value = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "boolean": values[key] = bool.Parse(value); break;
                    case "int": values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "long": values[key] = long.Parse(value, CultureInfo.InvariantCulture); break;
                    case "float": values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
                    case "string": values[key] = e.Value; break;
                }
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                // A value stored under another type throws, as Android's ClassCastException does.
                return values.TryGetValue(key, out var v) ? (T)v : defValue;
            }
        }

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);
        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
        /// <summary>
        /// Every Edit returns this same object, so all editors share one pending map and a Commit
        /// from any of them also writes edits made through another; Android gives each Edit call
        /// its own editor.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;

        ISharedPreferencesEditor Put(string key, object value) { lock (values) pending[key] = value; return this; }
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
        public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
        public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
        public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
        public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
        public ISharedPreferencesEditor Remove(string key) => Put(key, null);
        /// <summary>
        /// Writes the file at once, while Android's Apply updates memory at once and writes to disk
        /// in the background; readers see the same values either way.
        /// </summary>
        public void Apply() => Commit();

        public bool Commit()
        {
            lock (values)
            {
                foreach (var p in pending)
                {
                    if (p.Value == null) values.Remove(p.Key); else values[p.Key] = p.Value;
                }
                pending.Clear();
                var map = new XElement("map", values.Select(v => v.Value is string s
                    ? new XElement("string", new XAttribute("name", v.Key), s)
                    : new XElement(v.Value is bool ? "boolean" : v.Value is int ? "int" : v.Value is long ? "long" : "float",
                        new XAttribute("name", v.Key), new XAttribute("value", Convert.ToString(v.Value, CultureInfo.InvariantCulture).ToLowerInvariant()))));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (var writer = System.Xml.XmlWriter.Create(file, new System.Xml.XmlWriterSettings { Indent = true, Encoding = new System.Text.UTF8Encoding(false) }))
                {
                    new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(writer);
                }
            }
            return true;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public string GetString(int id) => Host.GetString(id);
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum ScreenOrientation { SensorLandscape = 6 }
    [Flags] public enum PackageInfoFlags { None = 0 }

    public class ApplicationInfo : Java.Lang.Object { }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Host.PackageName && !Host.Packages.Contains(packageName)) throw new NameNotFoundException(packageName);
            return new ApplicationInfo();
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Host.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { VersionName = Host.VersionName };
        }
    }
}

namespace Android.OS
{
    public interface IParcelable { }
    public interface IBinder { }

    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { }

    public static class Build
    {
        public static string Brand => "generic";
        public static string Device => "standin";
        public static string Display => "standin-build-1";
        public static string Hardware => "ranchu";
        public static string Manufacturer => "StandIn";
        public static string Model => "StandIn Phone";
        public static string Product => "standin_phone";

        public static class VERSION
        {
            public static string Sdk => Host.Sdk.ToString(CultureInfo.InvariantCulture);
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Host.Sdk;
        }
    }

    public static class Environment
    {
        public static string DirectoryDownloads = "Download";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Host.DataDir, "storage")).FullName);

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Directory.CreateDirectory(Path.Combine(ExternalStorageDirectory.AbsolutePath, type)).FullName);
    }

    public static class StrictMode
    {
        public sealed class VmPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }

        /// <summary>
        /// Ignored here; Android installs the policy for the whole process.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        readonly string value;
        Uri(string value) { this.value = value; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => value;
    }

    public class NetworkInfo : Java.Lang.Object { }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Always non-null here, so code checking for a network always proceeds; Android gives null
        /// when no network is active.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => SharedPreferences.Open();
    }
}
