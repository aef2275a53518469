/*
 * Checks how books get their text and how the book screen reads them. ReadPDF.GetTextFromAllPages
 * is called directly on a generated PDF, a text file and files it cannot read. The other tests
 * drive a DeviceFixture phone through the options screen, the file list and the book's popup menu,
 * and check the [tts], [toast] and screen lines those commands log. MakePdf always names its file
 * book.pdf, so the device tests write it into the phone's storage folder, where the file list
 * finds it.
 */
using System.IO;
using System.Linq;
using TextVoiceG.Common;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace TextVoiceG.Tests
{
    public class BooksTests
    {
        /// <summary>A PDF with a page for each text; an empty text makes a blank page.</summary>
        static string MakePdf(string folder, params string[] pages)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (var text in pages)
            {
                var page = builder.AddPage(PageSize.A4);
                // An empty string still adds its page but puts no text on it, so three texts with
                // one empty give a three-page file with a blank middle page.
                if (text != "") page.AddText(text, 12, new PdfPoint(25, 700), font);
            }
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "book.pdf");
            // The name is fixed, so a second call with the same folder replaces the earlier file.
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        [Fact]
        public void ReadPdfSkipsBlankPagesAndGivesNoPagesForOtherFiles()
        {
            // This folder is not deleted afterwards, so later runs overwrite the same files.
            string folder = Path.Combine(Path.GetTempPath(), "textvoice-tests", "readpdf");
            var book = ReadPDF.GetTextFromAllPages(MakePdf(folder, "Page one text.", "", "Last page text."));
            // noOfPages counts every page of the file, 3 here, while textByPages keeps only the
            // two pages with text, so the count and the list length differ.
            Assert.Equal(3, book.noOfPages);
            Assert.Equal(new[] { "Page one text.", "Last page text." }, book.textByPages);
            // PdfName holds just the file name, not the folder.
            Assert.Equal("book.pdf", book.PdfName);

            // Tabs, the blank line and the runs of spaces each become one space and the ends are
            // trimmed, so the whole file becomes the single page "A plain text book. Second
            // line.".
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "  A plain\ttext book.\n\nSecond line.  ");
            Assert.Equal(new[] { "A plain text book. Second line." }, ReadPDF.GetTextFromAllPages(Path.Combine(folder, "notes.txt")).textByPages);

            File.WriteAllText(Path.Combine(folder, "broken.pdf"), "not a pdf");
            // A PDF that cannot be parsed gives null for the whole result.
            Assert.Null(ReadPDF.GetTextFromAllPages(Path.Combine(folder, "broken.pdf")));
            // notes.doc is never written; a name of another kind still gives a result, but its
            // textByPages is null.
            Assert.Null(ReadPDF.GetTextFromAllPages(Path.Combine(folder, "notes.doc")).textByPages);
        }

        [Fact]
        public void APdfIsReadPageByPageWithThePageControls()
        {
            // wordMs 2000 keeps page 1 speaking, so the popup commands act while reading is still
            // under way.
            using (var app = new DeviceFixture().Start(wordMs: 2000))
            {
                MakePdf(Path.Combine(app.DataDir, "storage"), "Page one text.", "", "Last page text.");
                app.Run("nav nav_options", "tap btnAddBook");
                string opened = app.Run("item lvFiles " + app.Row("lvFiles", "book.pdf"), "screen");
                Assert.Contains("[tts] Page one text.", opened);
                // The counter reads 1/2, not 1/3, because the blank page is not counted as a book
                // page.
                Assert.Contains("tvBookPageNo TextView \"Page 1/2\"", opened);

                string next = app.Run("tap btnPopupMenu", "popup NextPage", "screen");
                Assert.Contains("[tts] Last page text.", next);
                Assert.Contains("\"Page 2/2\"", next);
                Assert.Contains("[tts] Page one text.", app.Run("tap btnPopupMenu", "popup PreviousPage"));

                string jumped = app.Run("tap btnPopupMenu", "popup imgGoToPage", "type txtGoToPageno 2", "tap btnOkPopup", "screen");
                Assert.Contains("[tts] Last page text.", jumped);
                Assert.Contains("\"Page 2/2\"", jumped);
                // Page 5 is past the two pages and an empty entry is not a number; both get the
                // same toast.
                foreach (var page in new[] { "5", "" })
                {
                    string refused = app.Run("tap btnPopupMenu", "popup imgGoToPage", "type txtGoToPageno " + page, "tap btnOkPopup");
                    Assert.Contains("[toast] Please enter a valid page number", refused);
                }

                // addNewPDF reopens the book list, and up leaves it again before Home is tried.
                Assert.Contains("[activity] AudioBooksListActivity created", app.Run("tap btnPopupMenu", "popup addNewPDF", "up"));
                // Home empties the text box and hides the page counter.
                string home = app.Run("tap btnPopupMenu", "popup imgHome", "screen");
                Assert.Contains("editWhatToSay EditText \"\"", home);
                Assert.Contains("tvBookPageNo TextView (invisible)", home);
            }
        }

        [Fact]
        public void ReadingStopsAfterTheLastPage()
        {
            // wordMs 1 lets wait return only after the whole book has been spoken.
            using (var app = new DeviceFixture().Start(wordMs: 1))
            {
                MakePdf(Path.Combine(app.DataDir, "storage"), "Page one text.", "", "Last page text.");
                app.Run("nav nav_options", "tap btnAddBook");
                string read = app.Run("item lvFiles " + app.Row("lvFiles", "book.pdf"), "wait", "screen");
                // Only the first two tts lines are compared; each spoken page ends with an added
                // space.
                Assert.Equal(new[] { "[tts] Page one text. ", "[tts] Last page text. " }, DeviceFixture.Lines(read, "[tts]").Take(2));
                // The toggle back at Play and the counter left at 2/2 show that reading stopped at
                // the last page instead of going back to page 1.
                Assert.Contains("togglebtnPlayPause ToggleButton Play [ ]", read);
                Assert.Contains("\"Page 2/2\"", read);
            }
        }

        [Fact]
        public void ATxtFileIsOneBookPageAndABookIsStoredOnce()
        {
            using (var app = new DeviceFixture().Start(wordMs: 1))
            {
                string storage = Directory.CreateDirectory(Path.Combine(app.DataDir, "storage")).FullName;
                File.WriteAllText(Path.Combine(storage, "broken.pdf"), "not a pdf");
                File.WriteAllText(Path.Combine(storage, "notes.txt"), "A plain text book.");
                app.Run("nav nav_options", "tap btnAddBook");

                // The unreadable PDF gets a toast, and the app stays on the file list without
                // opening a book screen.
                string refused = app.Run("item lvFiles " + app.Row("lvFiles", "broken.pdf"), "screen");
                Assert.Contains("[toast] No readable text found", refused);
                Assert.Contains("[screen] AudioBooksListActivity", refused);

                string read = app.Run("item lvFiles " + app.Row("lvFiles", "notes.txt"), "wait", "screen");
                Assert.Contains("[tts] A plain text book.", read);
                Assert.Contains("\"Page 1/1\"", read);

                string listed = app.Run("nav nav_options", "screen");
                // The text book is entry 0 with one page; opening it again from lvBooks reads it
                // without adding a row, so Single finds exactly one stored book.
                Assert.Contains("0: notes.txt (1 pages)", listed);
                Assert.Contains("[tts] A plain text book.", app.Run("item lvBooks 0", "wait"));
                Assert.Single(DbOperations.GetBookDetails());
            }
        }
    }
}
