/*
 * Checks the settings screen. Changed values reach the preferences file only through
 * btnSaveSettings, and the next play on the home screen uses them, as seen in the spoken parts,
 * the latest engine's voice and pitch, and the highlight span's colour. Ticking disabled person
 * mode shows an info dialog, and saving it switches the home screen to txtData. A font size that
 * is not a number is refused, and leaving with up saves no change at all.
 */
using System.Linq;
using Android.StandIn;
using Android.Text.Style;
using Android.Widget;
using Xunit;

namespace TextVoiceG.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedVoicePitchWordsAndColourApplyToTheNextPlay()
        {
            using (var app = new DeviceFixture().Start(wordMs: 1))
            {
                string opened = app.Run("nav nav_settings", "screen");
                Assert.Contains("spinnerVoice Spinner \"English (United States)\"", opened);
                // The pitch seek runs from 0 to 20 and is stored divided by 10, so the default 10
                // gives 1 and 15 gives 1.5.
                Assert.Contains("seekPitch SeekBar 10/20", opened);
                Assert.Contains("txtFontSize EditText \"18\"", opened);

                // Row finds Hindi's place in the spinner; colour item 1 is saved as LightPink.
                app.Run("item spinnerVoice " + app.Row("spinnerVoice", "Hindi"), "seek seekPitch 15", "type txtHighlightedWords 10", "item spinnerHighlightColor 1", "tap btnSaveSettings");
                Assert.Contains("[screen] MainActivity", app.Screen());
                string prefs = app.Prefs;
                Assert.Contains("<string name=\"actualVoiceLocaleName\">hi-in-x-std-local</string>", prefs);
                Assert.Contains("<string name=\"selectedLoc\">Hindi</string>", prefs);
                Assert.Contains("<float name=\"PitchVal\" value=\"1.5\" />", prefs);
                Assert.Contains("<int name=\"HighlightedWords\" value=\"10\" />", prefs);
                Assert.Contains("<string name=\"HighlightBgColor\">LightPink</string>", prefs);

                app.Run("type editWhatToSay पहला वाक्य। दूसरा वाक्य। तीसरा", "tap togglebtnPlayPause", "wait");
                // The Hindi text splits at each "।" with a trailing space added to each sentence,
                // so sentence mode also works for the new language.
                Assert.Equal(new[] { "[tts] पहला वाक्य। ", "[tts] दूसरा वाक्य। ", "[tts] तीसरा" }, DeviceFixture.Lines(app.Phone.Log, "[tts]"));
                // The latest engine is the one that spoke after saving, so its voice and pitch
                // must match the saved values.
                var engine = Host.Engines.Last();
                Assert.Equal("hi-in-x-std-local", engine.Voice.Name);
                Assert.Equal(1.5f, engine.Pitch);
                var span = app.View<EditText>("editWhatToSay").Spans.Single();
                Assert.Equal("LightPink", ((BackgroundColorSpan)span.what).BackgroundColor.Name);
                // The saved word count also reaches Utility.highLightWordCount, which the fixture
                // had reset to 22.
                Assert.Equal(10, Common.Utility.highLightWordCount);
            }
        }

        [Fact]
        public void DisabledPersonModeShowsItsInfoAndItsOwnHomeScreen()
        {
            using (var app = new DeviceFixture().Start())
            {
                Assert.Contains("[dialog] Disabled Person Mode | This setting is created for disabled persons", app.Run("nav nav_settings", "tap cbDisabledPersonMode"));
                // Ok closes the info dialog; saving then gives the home screen txtData in place of
                // editWhatToSay.
                string home = app.Run("button Ok", "tap btnSaveSettings", "screen");
                Assert.Contains("txtData EditText", home);
                Assert.DoesNotContain("editWhatToSay", home);
            }
        }

        [Fact]
        public void AFontSizeThatIsNotANumberIsRefusedAndUpLeavesUnsaved()
        {
            using (var app = new DeviceFixture().Start())
            {
                // An empty and a non-numeric font size each get the same toast and keep the
                // settings screen open.
                string refused = app.Run("nav nav_settings", "seek seekPitch 5", "type txtFontSize ", "tap btnSaveSettings", "type txtFontSize abc", "tap btnSaveSettings", "screen");
                Assert.Equal(2, DeviceFixture.Lines(refused, "[toast] Please enter a number").Length);
                Assert.Contains("[screen] SettingsActivity", refused);

                // up closes the screen without saving, so neither the pitch nor the font size
                // reaches the preferences file.
                Assert.Contains("[activity] SettingsActivity destroyed", app.Run("up"));
                Assert.DoesNotContain("PitchVal", app.Prefs);
                Assert.DoesNotContain("FontSize", app.Prefs);
            }
        }
    }
}
