/*
 * Pairs a piece of text with a flag named isNoDot.
 */
namespace TextVoiceG.Common
{
    internal class TextGroupProp
    {
        public string text { get; set; }
        public bool isNoDot { get; set; }
    }

}
