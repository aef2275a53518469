namespace TextVoiceG
{
    /// <summary>
    /// One row of the notes list: a saved conversion's text, its character count and its audio
    /// path.
    /// </summary>
    public class TableItem
    {
        public int Id { get; set; }
        public string AudioText { get; set; }
        public string SubHeading { get; set; }
        public string CharacterCount { get; set; }
        public string AudioUrl { get; set; }
        public int ImageResourceId { get; set; }
    }
}
