/*
 * Plain data holder pairing a display name, an actual name and a platform Voice.
 */
namespace TextVoiceG
{
    class Localevoices
    {
        public string _displayNameLanguage;
        public string _actualName;
        public Android.Speech.Tts.Voice _voice;
    }
}
