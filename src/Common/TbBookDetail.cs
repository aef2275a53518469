/*
 * SQLite table row describing one loaded book: its file name, path and page count, plus the voice
 * locale, pitch and speed chosen for it, keyed by an auto-assigned id.
 */
using Java.Lang;
using SQLite;

namespace TextVoiceG.Common
{
    internal class TbBookDetail
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public string PdfName { get; set; }
        public string PdfPath { get; set; }
        public int noOfPages { get; set; }
        public string selectedVoiceLocale { get; set; }
        public float pitchVal { get; set; }
        public float speedVal { get; set; }
    }
}
