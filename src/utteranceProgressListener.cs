using Android.Speech.Tts;

namespace TextVoiceG
{
    /// <summary>
    /// Passes the engine's utterance events to the home screen: a start highlights that part, a
    /// finish records it as the last completed part and moves playback on.
    /// </summary>
    class utteranceProgressListener : UtteranceProgressListener
    {
        HomeFragment that;

        public utteranceProgressListener(HomeFragment t)
        {
            that = t;
        }

        public override void OnStart(string utteranceId)
        {
            that.HighlightText(utteranceId);
        }

        public override void OnDone(string utteranceId)
        {
            // Set before OnSingleSoundPartEnd, which compares it with the last part's id.
            Common.Utility.ReadCompletedUID = utteranceId;
            that.OnSingleSoundPartEnd();
        }

        public override void OnError(string utteranceId)
        {
        }
    }
}
