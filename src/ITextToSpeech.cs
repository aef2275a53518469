/*
 * Declares a one-method interface that accepts a text string to speak.
 */
namespace TextVoiceG
{
    public interface ITextToSpeech
    {
        void Speak(string text);
    }
}
