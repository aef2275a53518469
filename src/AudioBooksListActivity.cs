/*
 * Lists the books stored in the database and lets the user add a PDF or TXT file through a
 * folder-browsing dialog. OnCreate wires the book list and the add button, and BindBooks loads the
 * rows. ShowFileDialog builds the chooser and BindFiles fills it; LvFiles_ItemClick then either
 * moves into a folder or calls OpenBook. A tap on a stored book and a picked file both end in
 * OpenBook, which reads the file, stores it once if it is new, sets the shared Utility fields and
 * hands over to MainActivity. Every method catches its own exceptions and passes a report to
 * SendError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using TextVoiceG.Common;
using TextVoiceG.FileDialogFiles;

namespace TextVoiceG
{
    /// <summary>
    /// The books opened before, and a file chooser to add a PDF or TXT file. A chosen book is read
    /// with ReadPDF and handed to the home screen through Utility, which reads it page by page.
    /// </summary>
    [Activity(Label = "Audio Books", Theme = "@style/Theme.DesignDemo")]
    public class AudioBooksListActivity : ToolbarActivity
    {
        /// <summary>
        /// Rows from the database in the order they were read; row N of lvBooks is listBooks[N]
        /// because the adapter is built from this same list. It is null if the database read
        /// failed.
        /// </summary>
        List<TbBookDetail> listBooks;
        ListView lvBooks;
        TextView tvNoBooks;

        /// <summary>
        /// The chooser currently shown, kept so OpenBook can close it. It stays null until the
        /// chooser has been opened once.
        /// </summary>
        AndroidX.AppCompat.App.AlertDialog fileDialog;
        ListView lvFiles;
        TextView tvCurrentPath;
        /// <summary>
        /// The entries behind the chooser's rows, in row order, so a click position indexes
        /// straight into it.
        /// </summary>
        List<FileSystemInfo> listFiles;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentViewWithToolbar(Resource.Layout.activity_audio_books);

                tvNoBooks = FindViewById<TextView>(Resource.Id.tvNoBooks);
                lvBooks = FindViewById<ListView>(Resource.Id.lvBooks);
                // Uses the position as an index into listBooks, which relies on the adapter having
                // been built from that list in the same order.
                lvBooks.ItemClick += (sender, e) => OpenBook(listBooks[e.Position].PdfPath);
                FindViewById<Button>(Resource.Id.btnAddBook).Click += delegate { ShowFileDialog(); };
                BindBooks();
            }
            catch (Exception ex)
            {
                // Joins the exception's parts with HTML line breaks into one report body; every
                // catch block in this class builds the same text.
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        private void BindBooks()
        {
            try
            {
                // A failed read gives null, and then neither the list nor the empty label is
                // touched.
                listBooks = DbOperations.GetBookDetails();
                if (listBooks != null)
                {
                    lvBooks.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, listBooks.Select(b => b.PdfName + " (" + b.noOfPages + " pages)").ToList());
                    // An empty table shows the "no books" label; a single row or more hides it.
                    tvNoBooks.Visibility = listBooks.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        /// <summary>
        /// Opens at the last folder used, or at the external storage the first time.
        /// </summary>
        private void ShowFileDialog()
        {
            try
            {
                // Stays true while the chooser is up; it is cleared by Cancel and by OpenBook once
                // a book opens.
                Utility.fileDiaRequest = true;
                string startPath = Utility.fdLastDirPath;
                // Covers both a first use (nothing saved) and a saved folder that has since been
                // deleted.
                if (string.IsNullOrEmpty(startPath) || !Directory.Exists(startPath))
                {
                    startPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                }

                // Each call inflates a fresh view and replaces the fields, so BindFiles always
                // writes into the dialog being built now.
                View dialogView = this.GetLayoutInflater().Inflate(Resource.Layout.file_dialog, null);
                tvCurrentPath = dialogView.FindViewById<TextView>(Resource.Id.tvCurrentPath);
                lvFiles = dialogView.FindViewById<ListView>(Resource.Id.lvFiles);
                lvFiles.ItemClick += LvFiles_ItemClick;

                AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                builder.SetTitle("Choose a PDF or TXT file");
                builder.SetView(dialogView);
                builder.SetNegativeButton("Cancel", (senderAlert, args) =>
                {
                    Utility.fileDiaRequest = false;
                });
                fileDialog = builder.Create();
                // Runs after the fields above are set, because BindFiles writes to tvCurrentPath
                // and lvFiles.
                BindFiles(new DirectoryInfo(startPath));
                fileDialog.Show();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        /// <summary>
        /// Lists ".." (unless at the root), then the visible folders, then the visible .pdf and
        /// .txt files, and remembers the folder for the next time.
        /// </summary>
        private void BindFiles(DirectoryInfo directory)
        {
            try
            {
                // Saved before listing, so a folder that then fails to list is still the start
                // folder next time.
                Utility.fdLastDirPath = directory.FullName;
                tvCurrentPath.Text = directory.FullName;
                listFiles = new List<FileSystemInfo>();
                // The root has no parent, so it gets no ".." row. Otherwise the parent goes first,
                // at index 0.
                if (directory.Parent != null)
                {
                    listFiles.Add(directory.Parent);
                }
                // Sorted once by name, so the folders and the files below each keep that order.
                var entries = directory.GetFileSystemInfos().Where(f => f.IsVisible()).OrderBy(f => f.Name).ToList();
                listFiles.AddRange(entries.Where(f => f.IsDirectory()));
                // The extension is lowercased before comparing, so "Notes.TXT" and "book.Pdf" are
                // both listed.
                listFiles.AddRange(entries.Where(f => f.IsFile() && (f.Extension.ToLower() == ".pdf" || f.Extension.ToLower() == ".txt")));
                // Receives the parent so it can label that row "..".
                lvFiles.Adapter = new FileListAdapter(this, listFiles, directory.Parent);
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        private void LvFiles_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                FileSystemInfo selected = listFiles[e.Position];
                if (selected.IsDirectory())
                {
                    // The ".." row holds the parent DirectoryInfo, so picking it moves one level
                    // up.
                    BindFiles((DirectoryInfo)selected);
                }
                else
                {
                    OpenBook(selected.FullName);
                }
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }

        /// <summary>
        /// A file with no readable text stays here with a message. A new file is stored once, with
        /// the saved voice settings; then the home screen opens and reads page 1.
        /// </summary>
        private void OpenBook(string filePath)
        {
            try
            {
                // Reads the whole file before anything is stored, so an unreadable file leaves the
                // database unchanged.
                PdfBooks book = ReadPDF.GetTextFromAllPages(filePath);
                // A null result, a missing page list and an empty page list are all treated as "no
                // text".
                if (book == null || book.textByPages == null || book.textByPages.Count == 0)
                {
                    Toast.MakeText(this, "No readable text found in this file. Please choose a PDF or TXT file with text.", ToastLength.Long).Show();
                    return;
                }

                // Matches by the path ReadPDF reports against the list loaded at BindBooks. If
                // that load failed (listBooks null), every book counts as new and is inserted.
                TbBookDetail bookDetail = listBooks == null ? null : listBooks.FirstOrDefault(b => b.PdfPath == book.PdfPath);
                if (bookDetail == null)
                {
                    // A new book takes the current saved voice, pitch and speed. The defaults of 1
                    // match the ones SettingsActivity uses.
                    ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                    bookDetail = new TbBookDetail();
                    bookDetail.PdfName = book.PdfName;
                    bookDetail.PdfPath = book.PdfPath;
                    bookDetail.noOfPages = book.noOfPages;
                    bookDetail.selectedVoiceLocale = prefs.GetString("selectedVoiceLocale", string.Empty);
                    bookDetail.pitchVal = prefs.GetFloat("PitchVal", 1);
                    bookDetail.speedVal = prefs.GetFloat("SpeedVal", 1);
                    // The id assigned here is what selectedBookId receives below.
                    DbOperations.InsertBookDetail(bookDetail);
                }

                // Null when the book was tapped in the stored list without the chooser ever having
                // opened.
                if (fileDialog != null)
                {
                    fileDialog.Dismiss();
                }
                Utility.fileDiaRequest = false;
                // These shared fields are all set before StartActivity, so they are in place when
                // the next screen starts.
                Utility.bookDetails = book;
                Utility.selectedBookId = bookDetail.id;
                Utility.isRequestFromBooks = true;
                StartActivity(new Intent(this, typeof(MainActivity)));
                // Removes this screen, so Back from the home screen does not return here.
                Finish();
            }
            catch (Exception ex)
            {
                string errorBody = ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source);
                SendError(errorBody);
            }
        }
    }
}
