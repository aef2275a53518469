namespace TextVoiceG.Common
{
    public static class ReportError
    {
        /// <summary>
        /// Takes the whole error description as one string.
        /// </summary>
        public static void SendError(string errorBody)
        {
        }
    }
}
