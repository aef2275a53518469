/*
 * Extension helpers for the file dialog. They fetch a LayoutInflater from a Context through its
 * system service. They also classify a FileSystemInfo as a directory, a file or visible by reading
 * its attribute flags.
 */
using System.IO;

using Android.Content;
using Android.Runtime;
using Android.Views;

using Java.Lang;
namespace TextVoiceG.FileDialogFiles
{
    public static class Helpers
    {
        public static LayoutInflater GetLayoutInflater(this Context context)
        {
            return context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>();

        }

        public static bool IsDirectory(this FileSystemInfo fsi)
        {
            // A null or nonexistent entry counts as neither a directory, nor a file, nor visible,
            // so all three checks return false for it.
            if (fsi == null || !fsi.Exists)
                return false;
            else
                return (fsi.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        }

        public static bool IsFile(this FileSystemInfo fsi)
        {
            if (fsi == null || !fsi.Exists)
                return false;
            else
                return !IsDirectory(fsi);
        }

        public static bool IsVisible(this FileSystemInfo fsi)
        {

            if (fsi == null || !fsi.Exists)
                return false;
            else
            {
                // Visibility depends on the Hidden attribute flag only.
                bool hidden = (fsi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
                return !hidden;
            }
        }
    }
}
