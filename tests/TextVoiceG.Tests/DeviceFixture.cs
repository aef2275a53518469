using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using Device;
using TextVoiceG.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TextVoiceG.Tests
{
    /// <summary>
    /// A phone with a fresh data folder; the app's static state is put back as a new process has it.
    /// </summary>
    public sealed class DeviceFixture : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "textvoice-tests", Guid.NewGuid().ToString("N"));
        public Phone Phone;

        public DeviceFixture(string prefs = null)
        {
            Utility.deviceInfo = "";
            Utility.EditTextHistory = "";
            Utility.oldConversionText = "";
            Utility.isRequestFromBooks = false;
            Utility.bookDetails = null;
            Utility.fdLastDirPath = "";
            Utility.IsSettingsChanged = false;
            Utility.highLightWordCount = 22;
            Utility.isGoogleTTSWorking = true;
            if (prefs != null)
            {
                Directory.CreateDirectory(Path.Combine(DataDir, "shared_prefs"));
                File.WriteAllText(Path.Combine(DataDir, "shared_prefs", "com.TextVoice.TextVoiceG_preferences.xml"), "<map>" + prefs + "</map>");
            }
        }

        public DeviceFixture Start(string activity = null, int sdk = 34, int wordMs = 20, string without = null)
        {
            Phone = new Phone(DataDir, null, sdk, wordMs, without == null ? null : new[] { without });
            Phone.Start(activity);
            return this;
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            int from = Phone.Log.Length;
            foreach (var line in lines) Phone.Run(line);
            return Phone.Log.Substring(from);
        }

        /// <summary>The last screen print of the current screen.</summary>
        public string Screen() => Run("screen");

        /// <summary>Waits until the log holds the text, for events on the speech engine's thread.</summary>
        public bool WaitFor(Func<string, bool> condition, int timeoutMs = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                if (condition(Phone.Log)) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>A shown view of the top dialog or the top activity, by its id name.</summary>
        public T View<T>(string idName) where T : View
        {
            T found = null;
            Host.Invoke(() => found = Host.VisibleDialogs.Select(d => d.ContentView).Append(Host.Top.ContentView)
                .Where(v => v != null).Select(v => v.FindViewById<T>(Host.IdOf(idName))).LastOrDefault(v => v != null));
            return found;
        }

        /// <summary>The position of the first row of a list whose text holds the given text.</summary>
        public int Row(string listId, string text)
        {
            var rows = View<AdapterView>(listId).Rows().ToList();
            return rows.FindIndex(r => r.Descendants().OfType<TextView>().Any(t => t.Text.Contains(text)));
        }

        /// <summary>Records the text box each time a part is highlighted, marked [[like this]].</summary>
        public List<string> Highlights(string idName)
        {
            var shown = new List<string>();
            var box = View<TextView>(idName);
            box.TextChanged += (s, e) =>
            {
                if (box.Spans.Count > 0) lock (shown) shown.Add(box.State.Trim('"'));
            };
            return shown;
        }

        public string Prefs => File.ReadAllText(Path.Combine(DataDir, "shared_prefs", "com.TextVoice.TextVoiceG_preferences.xml"));

        public static string[] Lines(string log, string prefix) => log.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(prefix)).ToArray();

        public void Dispose()
        {
            Phone?.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
