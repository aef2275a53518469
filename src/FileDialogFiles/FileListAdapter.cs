/*
 * Turns the chooser's entry list into rows that each show one name. The list and the parent folder
 * come from the caller; the parent row is found by comparing full paths.
 */
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace TextVoiceG.FileDialogFiles
{
    /// <summary>
    /// Rows of the file chooser: the parent folder shown as "..", then folders with a trailing
    /// "/" and files by name.
    /// </summary>
    public class FileListAdapter : BaseAdapter<FileSystemInfo>
    {
        Context context;
        List<FileSystemInfo> items;
        DirectoryInfo parentDirectory;

        public FileListAdapter(Context context, List<FileSystemInfo> items, DirectoryInfo parentDirectory)
        {
            this.context = context;
            this.items = items;
            this.parentDirectory = parentDirectory;
        }

        public override FileSystemInfo this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            // A recycled row is reused; a new one is inflated with attachToRoot false, so the list
            // attaches it itself.
            View view = convertView ?? context.GetLayoutInflater().Inflate(Resource.Layout.file_dialog_row, parent, false);
            string name = item.Name;
            // Compares full paths, so in /a/b the entry /a shows as "..". Without a parent (at the
            // root) no row can be "..".
            if (parentDirectory != null && item.FullName == parentDirectory.FullName)
            {
                name = "..";
            }
            else if (item.IsDirectory())
            {
                name = name + "/";
            }
            view.FindViewById<TextView>(Resource.Id.tvFileName).Text = name;
            return view;
        }
    }
}
