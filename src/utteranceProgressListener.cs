using System;
using Android.Speech.Tts;

namespace TextVoiceG
{
    /// <summary>
    /// Passes the engine's utterance events to the home screen: a start highlights that part, a
    /// finish records it as the last completed part and moves playback on.
    /// </summary>
    class utteranceProgressListener : UtteranceProgressListener
    {
        Action<string> highlightText;
        Action onSingleSoundPartEnd;

        public utteranceProgressListener(HomeFragment t) : this(t.HighlightText, t.OnSingleSoundPartEnd)
        {
        }

        protected utteranceProgressListener(Action<string> highlightText, Action onSingleSoundPartEnd)
        {
            this.highlightText = highlightText;
            this.onSingleSoundPartEnd = onSingleSoundPartEnd;
        }

        public override void OnStart(string utteranceId)
        {
            highlightText(utteranceId);
        }

        public override void OnDone(string utteranceId)
        {
            // Set before OnSingleSoundPartEnd, which compares it with the last part's id.
            Common.Utility.ReadCompletedUID = utteranceId;
            onSingleSoundPartEnd();
        }

        public override void OnError(string utteranceId)
        {
        }
    }
}
