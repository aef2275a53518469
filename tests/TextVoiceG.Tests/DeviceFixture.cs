using System;
using System.IO;
using System.Linq;
using System.Threading;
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

        public string Prefs => File.ReadAllText(Path.Combine(DataDir, "shared_prefs", "com.TextVoice.TextVoiceG_preferences.xml"));

        public static string[] Lines(string log, string prefix) => log.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(prefix)).ToArray();

        public void Dispose()
        {
            Phone?.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
