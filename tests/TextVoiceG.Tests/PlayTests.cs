/*
 * Checks playing and downloading on the home screen. Text typed into editWhatToSay is played with
 * togglebtnPlayPause, and each part handed to speech is logged as a [tts] line. Highlights records
 * the text box each time a part is marked, so the tests can compare how text is split: in
 * sentences by default, or in word groups when WordGroups is set. Other tests cover stop and
 * resume, the seek bar, clearing, WAV download with its share step and storage permission, a
 * missing speech engine, and the rating prompt counter kept in preferences.
 */
using System.IO;
using System.Linq;
using Android.Speech.Tts;
using Android.StandIn;
using TextVoiceG.Common;
using Xunit;

namespace TextVoiceG.Tests
{
    public class PlayTests
    {
        /// <summary>A language without sentence mode, so the text is read in groups of 5 words.</summary>
        const string WordGroups = "<string name=\"selectedLoc\">French</string><boolean name=\"cbDotToDot\" value=\"false\" /><int name=\"HighlightedWords\" value=\"5\" />";

        [Fact]
        public void TypedTextIsReadPartByPartWithEachPartHighlightedAndStoredOnce()
        {
            using (var app = new DeviceFixture(WordGroups).Start())
            {
                // Highlights is attached before play so that it sees every marked part.
                var highlights = app.Highlights("editWhatToSay");
                string text = "one two three four five six seven eight nine ten eleven twelve";
                app.Run("type editWhatToSay " + text, "tap togglebtnPlayPause", "wait");

                // Twelve words in groups of 5 give parts of 5, 5 and 2 words, and a word-group
                // part has no trailing space.
                Assert.Equal(new[] { "[tts] one two three four five", "[tts] six seven eight nine ten", "[tts] eleven twelve" }, DeviceFixture.Lines(app.Phone.Log, "[tts]"));
                Assert.Equal(3, highlights.Count);
                Assert.StartsWith("[[one two three four five]] six", highlights[0]);
                Assert.Contains("five [[six seven eight nine ten]]", highlights[1]);
                Assert.EndsWith("ten [[eleven twelve]]", highlights[2]);
                Assert.Contains("togglebtnPlayPause ToggleButton Play [ ]", app.Screen());

                // The whole text is stored once, with its full length and the default pitch and
                // speed of 1.
                var stored = DbOperations.GetOldConversions().Single();
                Assert.Equal(text, stored.text);
                Assert.Equal(text.Length, stored.textCharCount);
                Assert.Equal(1f, stored.pitchVal);
                Assert.Equal(1f, stored.speedVal);
            }
        }

        [Fact]
        public void SentenceModeKeepsAbbreviationsAndDecimalsInTheirSentence()
        {
            using (var app = new DeviceFixture().Start())
            {
                var highlights = app.Highlights("editWhatToSay");
                app.Run("type editWhatToSay Mr A.B. Smith paid 3.50 dollars. Then he left. Bye", "tap togglebtnPlayPause", "wait");

                // The dots in "A.B." and "3.50" do not end the first sentence, which runs to
                // "dollars.". A spoken sentence gets a trailing space, while the closing "Bye",
                // which has no stop, is spoken as it stands.
                Assert.Equal(new[] { "[tts] Mr A.B. Smith paid 3.50 dollars. ", "[tts] Then he left. ", "[tts] Bye" }, DeviceFixture.Lines(app.Phone.Log, "[tts]"));
                Assert.Equal(new[]
                {
                    "[[Mr A.B. Smith paid 3.50 dollars.]] Then he left. Bye",
                    "Mr A.B. Smith paid 3.50 dollars. [[Then he left.]] Bye",
                    "Mr A.B. Smith paid 3.50 dollars. Then he left. [[Bye]]",
                }, highlights);

                // Here "3.50." ends its sentence, because a number followed by a stop still closes
                // it.
                string numberAtEnd = app.Run("type editWhatToSay The price is 3.50. Pay now. It was 2.5 before.", "tap togglebtnPlayPause", "wait");
                Assert.Equal(new[] { "[tts] The price is 3.50. ", "[tts] Pay now. ", "[tts] It was 2.5 before. " }, DeviceFixture.Lines(numberAtEnd, "[tts]"));
                // Index 3 is used because the first three highlights came from the earlier text.
                Assert.StartsWith("[[The price is 3.50.]] Pay now. It was 2.5 before.", highlights[3]);
            }
        }

        [Fact]
        public void ASentenceOf400CharactersIsReadInChunksWithoutAddedStops()
        {
            using (var app = new DeviceFixture().Start(wordMs: 1))
            {
                // 45 nine-letter words joined by spaces make 449 characters before the stop.
                string longSentence = string.Join(" ", Enumerable.Repeat("abcdefghi", 45));
                app.Run("type editWhatToSay " + longSentence + ". Short end.", "tap togglebtnPlayPause", "wait");

                // Substring(6) removes the "[tts] " prefix from each line.
                var spoken = DeviceFixture.Lines(app.Phone.Log, "[tts] ").Select(l => l.Substring(6)).ToArray();
                // The long sentence is expected in parts of 19, 19 and 7 words (45 in all), with
                // no dot added inside any of them.
                Assert.Equal(new[] { 19, 19, 7 }, spoken.Take(3).Select(p => p.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Length));
                Assert.DoesNotContain(spoken.Take(3), p => p.Contains('.'));
                Assert.Equal("Short end. ", spoken[3]);
                // Exactly four parts: the chunks stop where the long sentence ends, and "Short
                // end. " follows on its own.
                Assert.Equal(4, spoken.Length);
            }
        }

        /// <summary>
        /// Cases: three words fit one part; ten letters give two groups of 5; the tab, newline,
        /// doubled space and U+0001 disappear, leaving six words split 5 and 1.
        /// </summary>
        [Theory]
        [InlineData("one two three", "one two three")]
        [InlineData("a b c d e f g h i j", "a b c d e|f g h i j")]
        [InlineData("one\ttwo\n\nthree \u0001four five six", "one two three four five|six")]
        public void WordGroupsFollowTheGroupSizeOverCleanedText(string text, string parts)
        {
            using (var app = new DeviceFixture(WordGroups).Start(wordMs: 1))
            {
                // The text is set on the view directly, so these characters reach the box exactly
                // as given.
                app.View<Android.Widget.EditText>("editWhatToSay").Text = text;
                app.Run("tap togglebtnPlayPause", "wait");

                Assert.Equal(parts.Split('|').Select(p => "[tts] " + p), DeviceFixture.Lines(app.Phone.Log, "[tts]"));
            }
        }

        [Fact]
        public void StopResumesAfterTheLastFinishedPartSeekRestartsThereAndClearResets()
        {
            // wordMs 150 slows speech, so the stop lands while "Two two." is still being spoken.
            using (var app = new DeviceFixture().Start(wordMs: 150))
            {
                app.Run("type editWhatToSay One one. Two two. Three three. Four four.", "tap togglebtnPlayPause");
                Assert.True(app.WaitFor(log => log.Contains("[tts] Two two.")));
                app.Run("tap togglebtnPlayPause");
                Assert.Contains("togglebtnPlayPause ToggleButton Play [ ]", app.Screen());

                string resumed = app.Run("tap togglebtnPlayPause", "wait");
                // Resuming starts again at the interrupted part, so "Two two." is spoken a second
                // time rather than skipped.
                Assert.Equal(new[] { "[tts] Two two. ", "[tts] Three three. ", "[tts] Four four. " }, DeviceFixture.Lines(resumed, "[tts]"));

                // Seek positions count parts from 0, so position 2 is "Three three.", and seeking
                // starts reading from there.
                string sought = app.Run("seek seekMaintext 2", "wait");
                Assert.Equal(new[] { "[tts] Three three. ", "[tts] Four four. " }, DeviceFixture.Lines(sought, "[tts]"));

                app.Run("tap togglebtnPlayPause");
                // After Clear the box is empty and the seek bar shows 0/4, keeping the old maximum
                // of four parts. Play is then refused with a toast, the toggle stays unchecked and
                // nothing is spoken.
                string cleared = app.Run("tap btnClearText", "screen", "tap togglebtnPlayPause", "wait", "screen");
                Assert.Contains("editWhatToSay EditText \"\"", cleared);
                Assert.Contains("seekMaintext SeekBar 0/4", cleared);
                Assert.Contains("[toast] Please enter text", cleared);
                Assert.EndsWith("[ ]", DeviceFixture.Lines(cleared, "  togglebtnPlayPause").Last());
                Assert.Empty(DeviceFixture.Lines(cleared, "[tts]"));
            }
        }

        [Theory]
        [InlineData(34)]
        [InlineData(20)]
        public void DownloadWritesAWavFileAndOffersToShareIt(int sdk)
        {
            // Both SDK levels must finish the download within 4 seconds and give the same file and
            // share intent.
            using (var app = new DeviceFixture().Start(sdk: sdk))
            {
                var watch = System.Diagnostics.Stopwatch.StartNew();
                string log = app.Run("type editWhatToSay Hello there. How are you?", "tap btnDownload", "wait");
                Assert.InRange(watch.ElapsedMilliseconds, 0, 4000);

                string file = Directory.GetFiles(Path.Combine(app.DataDir, "storage", "Download")).Single();
                // The file name is TextVoice followed by a 36-character run of hex digits and
                // dashes, as in a GUID.
                Assert.Matches(@"/TextVoice[0-9a-f-]{36}\.wav$", file);
                byte[] wav = File.ReadAllBytes(file);
                // A WAV file starts with "RIFF", has "WAVE" at byte 8 and a standard 44-byte
                // header, so a longer file holds sample data.
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
                Assert.Equal("WAVE", System.Text.Encoding.ASCII.GetString(wav, 8, 4));
                Assert.True(wav.Length > 44);
                Assert.Contains("[dialog] Please wait...", log);
                Assert.Contains("Path: " + file, app.Screen());

                string shared = app.Run("tap btnOkPopup");
                Assert.Contains("android.intent.action.SEND type=audio/wav stream=file://" + file, shared);
            }
        }

        [Fact]
        public void DownloadIsRefusedAtTheLimitAndAsksForStorageBelowSdk33()
        {
            using (var app = new DeviceFixture().Start(sdk: 30))
            {
                // At SDK 30 the first download asks for storage permission, and nothing is written
                // until it is granted.
                string asked = app.Run("type editWhatToSay Hello there.", "tap btnDownload");
                Assert.Contains("[snackbar] Storage permission is needed", asked);
                Assert.False(Directory.Exists(Path.Combine(app.DataDir, "storage", "Download")));

                // The snackbar command acts on the snackbar's action and grants permission; the
                // next tap then writes the file.
                string granted = app.Run("snackbar", "tap btnDownload", "wait");
                Assert.Contains("[snackbar] Storage Permission has been granted", granted);
                Assert.Contains("[file] ", granted);

                // A text of exactly downloadcharacterLimit characters is already refused, so only
                // shorter texts can be downloaded.
                app.View<Android.Widget.EditText>("editWhatToSay").Text = new string('a', Utility.downloadcharacterLimit);
                Assert.Contains("[toast] Please reduce the words. Download supports 3000 characters", app.Run("tap btnDownload"));
            }
        }

        [Fact]
        public void WithoutTheSpeechEngineTheHomeScreenAsksToInstallIt()
        {
            // Starting without the speech engine package shows the install dialog at once, and OK
            // opens the engine's store page.
            using (var app = new DeviceFixture().Start(without: "com.google.android.tts"))
            {
                Assert.Contains("[dialog] Google Text To Speech", app.Phone.Log);
                Assert.Contains("android.intent.action.VIEW https://play.google.com/store/apps/details?id=com.google.android.tts", app.Run("tap btnOkPopup"));
            }
        }

        [Fact]
        public void TheRatingPromptComesEvery35PlaysAndNeverAfterItIsTicked()
        {
            // Starting from 34, the first play gives no prompt and the second does; the test later
            // stores 35 again to bring the prompt back on the next play.
            using (var app = new DeviceFixture("<int name=\"ClickCountShowRateUs\" value=\"34\" />").Start(wordMs: 1))
            {
                app.Run("type editWhatToSay Hello there.", "tap togglebtnPlayPause", "wait");
                Assert.DoesNotContain("rate", app.Phone.Log);

                app.Run("tap togglebtnPlayPause", "wait");
                // In this first prompt the done-rating checkbox is hidden; the later prompt shows
                // it with its text.
                Assert.Contains("cbDoneRating CheckBox (invisible)", app.Screen());
                app.Run("tap btnCancelPopup");

                var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(null);
                prefs.Edit().PutInt("ClickCountShowRateUs", 35).Apply();
                app.Run("tap togglebtnPlayPause", "wait");
                Assert.Contains("cbDoneRating CheckBox \"", app.Screen());
                app.Run("tap cbDoneRating", "tap btnCancelPopup");
                // After the box is ticked, cbDoneRating is stored as true, and even a count of 35
                // then brings no dialog.
                Assert.True(prefs.GetBoolean("cbDoneRating", false));

                prefs.Edit().PutInt("ClickCountShowRateUs", 35).Apply();
                app.Run("tap togglebtnPlayPause", "wait");
                Assert.DoesNotContain("[dialog]", app.Screen());
            }
        }
    }
}
