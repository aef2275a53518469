// Stand-in for the Android host: the phone's UI looper, activity stack, resources, dialogs and
// printed events. The device program (stubs/Device) starts it and passes it the user's input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace Android.StandIn
{
    public static class Host
    {
        public static TextWriter Out = Console.Out;
        public static string DataDir = "device-data";
        public static string ResourceDir = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static int Sdk = 34;
        public static int WordMs = 100;
        public static HashSet<string> Packages = new HashSet<string> { "com.google.android.tts" };
        public static HashSet<string> Granted = new HashSet<string>();
        public static string PackageName = "";
        public static string VersionName = "";

        internal static readonly List<App.Activity> Activities = new List<App.Activity>();
        public static readonly List<App.Dialog> Dialogs = new List<App.Dialog>();
        public static Widget.PopupMenu Popup;

        /// <summary>The dialogs shown over the activity in front, newest last.</summary>
        public static List<App.Dialog> VisibleDialogs => Dialogs.Where(d => d.owner == null || d.owner == Top).ToList();
        public static Google.Android.Material.Snackbar.Snackbar Snackbar;
        internal static (App.Activity activity, int code) SpeechRequest;
        internal static readonly List<Speech.Tts.TextToSpeech> Engines = new List<Speech.Tts.TextToSpeech>();

        static BlockingCollection<Action> queue;
        static Thread uiThread;
        static int busy;
        static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static Dictionary<string, string> strings;

        public static App.Activity Top => Activities.LastOrDefault(a => !a.finished);
        public static IReadOnlyList<App.Activity> Stack => Activities.ToList();
        public static bool IsUiThread => Thread.CurrentThread == uiThread;

        public static void Print(string line)
        {
            lock (Out) { Out.WriteLine(line); Out.Flush(); }
        }

        /// <summary>Reads the app's Resource class (ids by name) and manifest, starts the UI looper.</summary>
        public static void Start(Type resourceClass)
        {
            names.Clear(); ids.Clear(); strings = null;
            Activities.Clear(); Dialogs.Clear(); Engines.Clear(); Granted.Clear();
            Popup = null; Snackbar = null; SpeechRequest = default;
            App.Application.Callbacks.Clear();
            Content.SharedPreferences.Current = null;
            foreach (var kind in resourceClass.GetNestedTypes())
            {
                var map = names[kind.Name] = new Dictionary<int, string>();
                foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral))
                {
                    map[(int)f.GetRawConstantValue()] = f.Name;
                    if (kind.Name == "Id") ids[f.Name] = (int)f.GetRawConstantValue();
                }
            }
            ids["home"] = Android.Resource.Id.Home;
            var manifest = XDocument.Load(Path.Combine(ResourceDir, "..", "Properties", "AndroidManifest.xml")).Root;
            PackageName = (string)manifest.Attribute("package");
            VersionName = (string)manifest.Attribute(Attr("versionName"));
            Directory.CreateDirectory(DataDir);
            queue = new BlockingCollection<Action>();
            uiThread = new Thread(Loop) { IsBackground = true, Name = "ui" };
            uiThread.Start();
        }

        public static void Stop()
        {
            List<Speech.Tts.TextToSpeech> engines;
            lock (Engines) engines = Engines.ToList();
            foreach (var tts in engines) tts.Shutdown();
            queue?.CompleteAdding();
            uiThread?.Join(2000);
        }

        static void Loop()
        {
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { Print("[crash] " + ex); }
                finally { Interlocked.Decrement(ref busy); }
            }
        }

        public static void Post(Action action)
        {
            Interlocked.Increment(ref busy);
            queue.Add(action);
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            if (IsUiThread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw error;
        }

        /// <summary>True while the UI thread has work or an engine is speaking.</summary>
        public static bool IsBusy
        {
            get { lock (Engines) return UiBusy || Engines.Any(e => e.Busy); }
        }

        public static bool UiBusy => Volatile.Read(ref busy) > 0;

        /// <summary>Waits until the UI thread and the speech engines have been idle for a while.</summary>
        public static void WaitIdle() => WaitQuiet(() => IsBusy, 150);

        /// <summary>Waits until busy has answered false for quietMs on end.</summary>
        public static void WaitQuiet(Func<bool> busy, int quietMs)
        {
            var quietSince = DateTime.UtcNow;
            while ((DateTime.UtcNow - quietSince).TotalMilliseconds < quietMs)
            {
                Thread.Sleep(5);
                if (busy()) quietSince = DateTime.UtcNow;
            }
        }

        internal static XName Attr(string name) => XName.Get(name, "http://schemas.android.com/apk/res/android");

        public static string NameOf(string kind, int id)
        {
            if (id == global::Android.Resource.Id.Home) return "home";
            return names.TryGetValue(kind, out var map) && map.TryGetValue(id, out var name) ? name : null;
        }

        public static int ResourceIdOf(string kind, string name) => names[kind].First(n => n.Value == name).Key;

        public static int IdOf(string name) => ids.TryGetValue(name, out var id) ? id : 0;

        internal static int IdOfRef(string value)
        {
            // "@+id/name" or "@id/name"
            return value == null ? 0 : IdOf(value.Substring(value.IndexOf('/') + 1));
        }

        internal static XElement Load(string kind, int id)
        {
            // Files are read straight from the unqualified layout or menu folder, where Android
            // would choose among configuration-qualified folders such as layout-land and read
            // compiled resources.
            string name = NameOf(kind == "layout" ? "Layout" : "Menu", id) ?? throw new Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return XDocument.Load(Path.Combine(ResourceDir, kind, name + ".xml")).Root;
        }

        public static string GetString(int id)
        {
            string name = NameOf("String", id) ?? throw new Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            return ResolveText("@string/" + name);
        }

        internal static string ResolveText(string value)
        {
            if (value == null || !value.StartsWith("@string/")) return value;
            if (strings == null)
            {
                strings = XDocument.Load(Path.Combine(ResourceDir, "values", "strings.xml")).Root.Elements("string")
                    .ToDictionary(e => (string)e.Attribute("name"), e => e.Value.Replace("\\'", "'").Replace("\\n", "\n").Replace("\\\"", "\""));
            }
            return strings[value.Substring(8)];
        }

        // ---- activity stack ----

        internal static void Launch(Type type, Content.Intent intent)
        {
            Activities.LastOrDefault(a => a.resumed)?.DoPause();
            var activity = (App.Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            Activities.Add(activity);
            activity.DoCreate();
            // Finished in OnCreate: it goes once what it started has come up.
            if (activity.finished) { Post(() => Finish(activity)); return; }
            activity.DoResume();
        }

        internal static void Finish(App.Activity activity)
        {
            bool wasTop = activity.resumed;
            if (activity.resumed) activity.DoPause();
            Activities.Remove(activity);
            Dialogs.RemoveAll(d => d.owner == activity);
            activity.DoDestroy();
            if (wasTop && Top != null && !Top.resumed) Top.DoResume();
            if (Activities.Count == 0) Print("[app] no activity left");
        }

        internal static void StartIntent(Content.Context from, Content.Intent intent)
        {
            if (intent.ComponentType != null)
            {
                Post(() => Launch(intent.ComponentType, intent));
            }
            else
            {
                // An intent with no component is only printed and nothing starts, whereas on
                // Android the system resolves it to a matching activity and startActivity throws
                // ActivityNotFoundException when none matches.
                Print("[intent] " + intent.Describe());
            }
        }
    }
}
