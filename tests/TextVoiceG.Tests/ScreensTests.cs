/*
 * Checks the smaller screens reached from the navigation menu and a few app-wide behaviours.
 * Speech to text appends each recognised phrase, the contact screen opens the app's store page,
 * and help lists its guide. Disabled person mode, set in preferences before Start, gives txtData
 * its own key characters and download path. The last test listens for an HTTP error report at the
 * address in the report_url resource and triggers it by entering a page number that is not a
 * number.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace TextVoiceG.Tests
{
    public class ScreensTests
    {
        [Fact]
        public void SpeechToTextAppendsEachRecognisedResult()
        {
            using (var app = new DeviceFixture().Start())
            {
                // The third tap has no say after it, so nothing is recognised and the toast
                // appears; the box keeps both earlier results joined by a space.
                string log = app.Run("nav nav_speechToText", "tap btnSpeak", "say hello world", "tap btnSpeak", "say good morning", "tap btnSpeak", "back", "screen");
                Assert.Contains("[speech] listening: Speak now", log);
                Assert.Contains("txtSpeechResult EditText \"hello world good morning\"", log);
                Assert.Contains("[toast] No speech was recognized", log);
                // up returns to the main screen, which is resumed rather than created again.
                Assert.Contains("[activity] MainActivity resumed", app.Run("up"));
            }
        }

        [Fact]
        public void ContactUsOpensTheStorePage()
        {
            using (var app = new DeviceFixture().Start())
            {
                Assert.Contains("[intent] android.intent.action.VIEW https://play.google.com/store/apps/details?id=com.TextVoice.TextVoiceG", app.Run("nav nav_share", "tap btnRateApp"));
                Assert.Contains("[activity] MainActivity resumed", app.Run("up"));
            }
        }

        [Fact]
        public void HelpHasTheInstallationGuideAndTheDisabledPersonModeFeatures()
        {
            using (var app = new DeviceFixture().Start())
            {
                string help = app.Run("nav nav_help", "screen");
                Assert.Contains("App Installation Guide", help);
                Assert.Contains("Set Google Text to Speech as the default engine", help);
                Assert.Contains("Play Button ^", help);
                Assert.Contains("[activity] MainActivity resumed", app.Run("up"));
            }
        }

        [Fact]
        public void MorseKeysPlayClearAndOpenNotesInDisabledPersonMode()
        {
            using (var app = new DeviceFixture("<boolean name=\"cbDisabledPersonMode\" value=\"true\" />").Start())
            {
                var highlights = app.Highlights("txtData");
                // A trailing "^" plays the text without being spoken, and the whole text is
                // highlighted as one part.
                string played = app.Run("type txtData Hello there friend^", "wait");
                Assert.Equal(new[] { "[tts] Hello there friend" }, DeviceFixture.Lines(played, "[tts]"));
                Assert.Equal(new[] { "[[Hello there friend]]" }, highlights);

                // "<" clears the box instead of being typed.
                Assert.Contains("txtData EditText \"\"", app.Run("type txtData abc<", "screen"));
                // ">" opens the notes screen, where the text just played is row 0.
                Assert.Contains("[activity] OldConversionActivity created", app.Run("type txtData >"));
                Assert.Contains("0: Hello there friend", app.Screen());
            }
        }

        [Fact]
        public void DisabledHomeDownloadsBelowSdk21AndReleasesTheEngineOnExit()
        {
            using (var app = new DeviceFixture("<boolean name=\"cbDisabledPersonMode\" value=\"true\" />").Start(sdk: 20))
            {
                var watch = System.Diagnostics.Stopwatch.StartNew();
                string log = app.Run("type txtData Hello there.", "tap btnDownload", "wait");
                // In disabled mode at SDK 20 the download must also finish within 4 seconds and
                // end with the saved dialog.
                Assert.InRange(watch.ElapsedMilliseconds, 0, 4000);
                Assert.Contains("[dialog] Audio file saved", log);

                // Two backs reach the exit question, and Yes closes the last activity; an empty
                // Engines list shows the speech engine was released.
                Assert.Contains("[app] no activity left", app.Run("back", "back", "button Yes"));
                Assert.Empty(Android.StandIn.Host.Engines);
            }
        }

        [Fact]
        public async Task AnErrorIsReportedWithTheDeviceDetails()
        {
            using (var app = new DeviceFixture().Start())
            using (var listener = new HttpListener())
            {
                // HttpListener prefixes must end with a slash.
                listener.Prefixes.Add(Android.App.Application.Context.GetString(Resource.String.report_url) + "/");
                listener.Start();
                // GetContext blocks until the first request arrives, so it runs on a pool thread
                // while the test drives the app.
                var received = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.Close();
                    return body;
                });
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(app.DataDir, "storage")).FullName, "notes.txt"), "A plain text book.");
                app.Run("nav nav_options", "tap btnAddBook");
                // "abc" in the page field raises a FormatException, which the app reports with the
                // device model and the field's text.
                app.Run("item lvFiles " + app.Row("lvFiles", "notes.txt"), "tap btnPopupMenu", "popup imgGoToPage", "type txtGoToPageno abc", "tap btnOkPopup");

                // The 10-second delay bounds the wait: if no report comes, the delay wins and
                // Assert.Same fails instead of hanging.
                Assert.Same(received, await Task.WhenAny(received, Task.Delay(10000)));
                string report = await received;
                Assert.Contains("Model - StandIn Phone", report);
                Assert.Contains("txtGoToPageno.Text: abc", report);
                Assert.Contains("FormatException", report);
            }
        }
    }
}
