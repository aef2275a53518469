/*
 * Checks the notes screen, which lists earlier spoken texts kept in the database and read through
 * DbOperations.GetOldConversions. WithTwoConversions types and plays two texts on the home screen,
 * so the list has two rows, the second text being the newest. The tests open nav_notes and then
 * list, replay or delete rows, checking both the screen print and the stored rows.
 */
using System.Linq;
using TextVoiceG.Common;
using Xunit;

namespace TextVoiceG.Tests
{
    public class NotesTests
    {
        /// <summary>
        /// wordMs 1 lets each wait finish the whole text; the caller owns the returned fixture and
        /// must dispose it.
        /// </summary>
        static DeviceFixture WithTwoConversions()
        {
            var app = new DeviceFixture().Start(wordMs: 1);
            app.Run("type editWhatToSay First text here.", "tap togglebtnPlayPause", "wait", "type editWhatToSay Second text is longer.", "tap togglebtnPlayPause", "wait");
            return app;
        }

        [Fact]
        public void NotesListTheConversionsNewestFirst()
        {
            using (var app = new DeviceFixture().Start())
            {
                // A fresh fixture has an empty database, so the screen shows the empty message.
                Assert.Contains("There is no old conversions", app.Run("nav nav_notes", "screen"));
            }
            using (var app = WithTwoConversions())
            {
                string screen = app.Run("nav nav_notes", "screen");
                Assert.Contains("tvNoConversions TextView \"Long press on item to delete.\"", screen);
                // The newest text is row 0, and the count is the text's length: "Second text is
                // longer." has 22 characters and "First text here." has 16.
                Assert.Contains("0: Second text is longer. | 22 characters\n    1: First text here. | 16 characters", screen);
            }
        }

        [Fact]
        public void TappingANoteReplaysItWithoutStoringItAgain()
        {
            using (var app = WithTwoConversions())
            {
                // Row 1 is the older text; tapping it opens MainActivity and speaks only that
                // text, highlighted as one sentence.
                string replay = app.Run("nav nav_notes", "item homeScreenListView 1", "wait", "screen");
                Assert.Contains("[activity] MainActivity created", replay);
                Assert.Equal(new[] { "[tts] First text here. " }, DeviceFixture.Lines(replay, "[tts]"));
                Assert.Contains("editWhatToSay EditText \"[[First text here. ]]\"", replay);
                // Still two rows, because a replay is not stored again.
                Assert.Equal(2, DbOperations.GetOldConversions().Count);
            }
        }

        [Fact]
        public void LongPressDeletesANoteOnlyWhenConfirmed()
        {
            using (var app = WithTwoConversions())
            {
                string kept = app.Run("nav nav_notes", "hold homeScreenListView 0", "button Cancel", "screen");
                Assert.Contains("0: Second text is longer.", kept);

                string deleted = app.Run("hold homeScreenListView 0", "button Ok", "screen");
                Assert.Contains("0: First text here.", deleted);
                // The search starts at the screen print, because lines logged earlier by the hold
                // and its dialog still show the deleted text.
                Assert.DoesNotContain("Second text", deleted.Substring(deleted.IndexOf("[screen]")));
                Assert.Equal(new[] { "First text here." }, DbOperations.GetOldConversions().Select(c => c.text));
            }
        }
    }
}
