using System.Text;

namespace TextVoiceG.TextV
{
    public static class CleanText
    {
        /// <summary>
        /// Drops control characters, turns every run of whitespace (newlines and tabs included)
        /// into one space and trims, so Split(' ') gives one word per part. Null gives "".
        /// </summary>
        public static string GetCleanText(string text)
        {
            StringBuilder cleaned = new StringBuilder();
            bool pendingSpace = false;

            foreach (char c in text ?? "")
            {
                if (char.IsWhiteSpace(c))
                {
                    pendingSpace = cleaned.Length > 0;
                }
                else if (!char.IsControl(c))
                {
                    if (pendingSpace)
                    {
                        cleaned.Append(' ');
                        pendingSpace = false;
                    }
                    cleaned.Append(c);
                }
            }

            return cleaned.ToString();
        }
    }
}
