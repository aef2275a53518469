/*
 * Splits text on whitespace into groups of consecutive words and returns them as DataTable rows.
 * Each group's running length, counting one space per word, stays under 200 characters. Each row
 * holds an id starting at 1, a character count, the fixed category "sb1" and the trimmed group
 * text. An empty input still yields one row, whose group text is empty.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace TextVoiceG.Common
{
    internal class TextGroupByWordLimit
    {
        public static DataTable CreateTextGroup(string blogText)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("CharCount", typeof(int));
            dt.Columns.Add("Category", typeof(string));
            dt.Columns.Add("Groups", typeof(string));

            string[] words = blogText.Split();
            int charCOunt = 0;
            int j = 1;
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < words.Length; i++)
            {
                bool isInserted = false;
                charCOunt += words[i].Length + 1;
                // The empty-builder test lets a single word of 200 or more characters form a group
                // on its own instead of being retried again and again.
                if (charCOunt < 200 || str.Length == 0)
                {
                    str.Append(words[i] + " ");
                }
                else
                {
                    // Stepping back reprocesses the word that overflowed so that it starts the
                    // next group. With 9-letter words, 19 fit for a count of 190, and the 20th
                    // brings the count to 200 and begins a new row.
                    i--;
                    if (Convert.ToString(str) != string.Empty)
                    {
                        // CharCount is taken before trimming, so it includes the trailing space.
                        dt.Rows.Add(new object[] { j,  Convert.ToString(str).Length, "sb1", Convert.ToString(str).Trim() });
                    }

                    charCOunt = 0;
                    j++;
                    str.Clear();
                    isInserted = true;
                }
                // The last word ends the loop by flushing whatever is in the builder as the final
                // row.
                if (!isInserted && i == words.Length - 1)
                {
                    if (Convert.ToString(str) != string.Empty)
                    {
                        dt.Rows.Add(new object[] { j, Convert.ToString(str).Length, "sb1", Convert.ToString(str).Trim() });
                    }

                    charCOunt = 0;
                    j++;
                    str.Clear();
                    break;
                }
            }

            return dt;
        }
    }
}
