/*
 * SQLite table row recording one text-to-audio conversion: the source text and its character
 * count, the audio file's name and path, and the voice locale, pitch and speed used.
 */
using SQLite;

namespace TextVoiceG.Common
{
    internal class TbConversions
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public string text { get; set; }
        public int textCharCount { get; set; }
        public string audioFileName { get; set; }
        public string audioFilePath { get; set; }

        public string selectedVoiceLocale { get; set; }
        public float pitchVal { get; set; }
        public float speedVal { get; set; }
    }
}
