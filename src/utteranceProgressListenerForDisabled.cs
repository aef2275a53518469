namespace TextVoiceG
{
    /// <summary>
    /// The same utterance events, passed to the home screen for disabled persons.
    /// </summary>
    class utteranceProgressListenerForDisabled : utteranceProgressListener
    {
        public utteranceProgressListenerForDisabled(HomeFragmentForDisabled t) : base(t.HighlightText, t.OnSingleSoundPartEnd)
        {
        }
    }
}
