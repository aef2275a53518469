// Stand-in for the phone: starts the app (its [Application] class, then the MainLauncher
// activity or the one named) on the Android stand-in and passes it the user's taps and typing,
// one command a line. Tests drive the same class in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Device
{
    public class Phone : IDisposable
    {
        readonly StringWriter log = new StringWriter();

        /// <param name="echo">Where events are printed as they happen (besides Log); may be null.</param>
        public Phone(string dataDir, TextWriter echo = null, int sdk = 34, int wordMs = 100, IEnumerable<string> without = null)
        {
            Host.Out = new Tee(log, echo);
            Host.DataDir = Path.GetFullPath(dataDir);
            Host.Sdk = sdk;
            Host.WordMs = wordMs;
            Host.Packages = new HashSet<string> { "com.google.android.tts" };
            foreach (var package in without ?? Enumerable.Empty<string>()) Host.Packages.Remove(package);
        }

        /// <summary>Everything printed so far.</summary>
        public string Log
        {
            get { lock (Host.Out) return log.ToString(); }
        }

        public Activity Top => Host.Top;

        /// <summary>Starts the app, then its MainLauncher activity or the activity named.</summary>
        public void Start(string activityName = null)
        {
            Assembly app = typeof(TextVoiceG.MainActivity).Assembly;
            Host.Start(typeof(TextVoiceG.Resource));
            Host.Invoke(() =>
            {
                Type appType = app.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                var application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                Application.Context = application;
                application.OnCreate();
                Type launcher = app.GetTypes().First(t => activityName != null ? t.Name == activityName && typeof(Activity).IsAssignableFrom(t)
                    : t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                Host.Launch(launcher, new Intent(application, launcher));
            });
            Settle();
        }

        /// <summary>Waits until the UI thread and the speech engines are idle.</summary>
        public void Wait() => Host.WaitIdle();

        /// <summary>Lets the UI thread finish what the last command set going (not the speech).</summary>
        void Settle() => Host.WaitQuiet(() => Host.UiBusy, 60);

        /// <summary>Runs one command line, as listed in README.md.</summary>
        public void Run(string line)
        {
            line = line.Trim();
            if (line == "") return;
            string[] parts = line.Split(' ', 3);
            string command = parts[0], arg = parts.Length > 1 ? parts[1] : "", rest = parts.Length > 2 ? parts[2] : "";
            try
            {
                switch (command)
                {
                    case "wait": Wait(); return;
                    case "screen": Host.Invoke(PrintScreen); return;
                    default: Host.Invoke(() => Do(command, arg, rest, line)); break;
                }
            }
            catch (Exception ex)
            {
                Host.Print("[device] " + ex.Message);
            }
            Settle();
        }

        void Do(string command, string arg, string rest, string line)
        {
            Activity top = Host.Top ?? throw new InvalidOperationException("no activity is open");
            switch (command)
            {
                case "tap": Find<View>(arg).PerformClick(); break;
                case "type": Find<EditText>(arg).Text = line.Split(' ', 3).Length > 2 ? rest.Replace("\\n", "\n") : ""; break;
                case "seek": Find<SeekBar>(arg).Drag(int.Parse(rest)); break;
                case "item":
                    var list = Find<AdapterView>(arg);
                    if (list is Spinner spinner) spinner.SetSelection(int.Parse(rest)); else ((ListView)list).Tap(int.Parse(rest));
                    break;
                case "hold": Find<ListView>(arg).Hold(int.Parse(rest)); break;
                case "menu":
                    var menu = new Menu();
                    // Unlike Android, which calls OnCreateOptionsMenu once per menu until it is
                    // invalidated and calls OnPrepareOptionsMenu each time the menu is shown, this
                    // builds a fresh Menu on every "menu" command, never calls
                    // OnPrepareOptionsMenu, and ignores the bool OnCreateOptionsMenu returns, so
                    // items are found even when the activity asks for no menu.
                    top.OnCreateOptionsMenu(menu);
                    string word = (arg + " " + rest).Trim();
                    var item = menu.Items.FirstOrDefault(i => i.Title.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
                        ?? throw new InvalidOperationException("no menu item " + word);
                    top.OnOptionsItemSelected(item);
                    break;
                case "nav":
                    var drawer = Find<AndroidX.DrawerLayout.Widget.DrawerLayout>("drawerLayout");
                    var navigation = Find<Google.Android.Material.Navigation.NavigationView>("navigationView");
                    drawer.OpenDrawer();
                    navigation.Choose(navigation.Menu.FindItem(Host.IdOf(arg)) ?? throw new InvalidOperationException("no drawer item " + arg));
                    break;
                case "popup":
                    var popup = Host.Popup ?? throw new InvalidOperationException("no popup menu is open");
                    popup.Choose(popup.Menu.FindItem(Host.IdOf(arg)) ?? throw new InvalidOperationException("no popup item " + arg));
                    break;
                case "button":
                    var dialog = Host.VisibleDialogs.LastOrDefault() ?? throw new InvalidOperationException("no dialog is open");
                    if (!dialog.Press((arg + " " + rest).Trim())) throw new InvalidOperationException("no button " + (arg + " " + rest).Trim());
                    break;
                case "snackbar":
                    if (Host.Snackbar == null || !Host.Snackbar.Press()) throw new InvalidOperationException("no snackbar action");
                    break;
                case "say":
                case "back" when Host.SpeechRequest.activity != null:
                    var request = Host.SpeechRequest;
                    if (request.activity == null) throw new InvalidOperationException("no speech recognition is listening");
                    Host.SpeechRequest = default;
                    var result = new Intent();
                    result.PutStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults, new List<string> { (arg + " " + rest).Trim() });
                    request.activity.DeliverResult(request.code, command == "say" ? Result.Ok : Result.Canceled, command == "say" ? result : null);
                    break;
                case "back":
                    if (Host.Popup != null) Host.Popup.Dismiss();
                    else if (Host.VisibleDialogs.Count > 0) Host.VisibleDialogs.Last().Dismiss();
                    else top.OnBackPressed();
                    break;
                // On Android the action bar sends this android.R.id.home item only when the
                // activity has turned on its Up button, but here "up" always sends it to the top
                // activity, whether or not Up is shown.
                case "up": top.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home, "Up")); break;
                default: throw new InvalidOperationException("unknown command: " + line);
            }
        }

        /// <summary>A view of the top dialog, else of the top activity, by its id name.</summary>
        T Find<T>(string idName) where T : View
        {
            int id = Host.IdOf(idName);
            var roots = Host.VisibleDialogs.AsEnumerable().Reverse().Select(d => d.ContentView).Append(Host.Top?.ContentView).Where(v => v != null);
            foreach (var root in roots)
            {
                var view = root.Descendants().FirstOrDefault(v => v.Id == id && id != 0 && Shown(v));
                if (view != null) return (T)view;
            }
            throw new InvalidOperationException("no view " + idName);
        }

        /// <summary>Only a view that is visible, in visible parents, can be touched.</summary>
        static bool Shown(View view)
        {
            for (; view != null; view = view.Parent)
            {
                if (view.Visibility != ViewStates.Visible) return false;
            }
            return true;
        }

        void PrintScreen()
        {
            var screen = new StringBuilder();
            Activity top = Host.Top;
            screen.Append("[screen] " + (top == null ? "(no activity)" : top.GetType().Name));
            if (top?.ContentView != null) Describe(top.ContentView, screen);
            foreach (var dialog in Host.VisibleDialogs)
            {
                screen.Append("\n[dialog] " + dialog.Describe());
                if (dialog.ContentView != null) Describe(dialog.ContentView, screen);
            }
            if (Host.Popup != null) screen.Append("\n[popup] " + string.Join(", ", Host.Popup.Menu.Items.Select(i => Host.NameOf("Id", i.ItemId))));
            Host.Print(screen.ToString());
        }

        static void Describe(View root, StringBuilder screen)
        {
            foreach (var view in root.Descendants().Where(v => v.Id != 0))
            {
                if (view.Parent is AdapterView) continue;
                screen.Append("\n  " + Host.NameOf("Id", view.Id) + " " + view.GetType().Name);
                if (view.Visibility != ViewStates.Visible) screen.Append(" (" + view.Visibility.ToString().ToLowerInvariant() + ")");
                if (view.State != "") screen.Append((view.State.StartsWith("\n") ? "" : " ") + view.State);
            }
        }

        public void Dispose()
        {
            Host.Stop();
            Host.Out = Console.Out;
        }

        /// <summary>Writes to the log and, when given, to the echo writer.</summary>
        class Tee : TextWriter
        {
            readonly TextWriter a, b;
            public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
            public override Encoding Encoding => Encoding.UTF8;
            public override void WriteLine(string value) { a.WriteLine(value); b?.WriteLine(value); }
            public override void Flush() { a.Flush(); b?.Flush(); }
        }
    }
}
