/*
 * Plain record of a text part, its number, utterenceId and index bounds.
 */
namespace TextVoiceG
{
    class TextGroup
    {
        public string textPart;
        public int textPartNo;
        public string utterenceId;
        public int textStartIndex;
        public int textEndIndex;
    }
}
