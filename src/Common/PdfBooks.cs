using System.Collections.Generic;

namespace TextVoiceG.Common
{
    /// <summary>
    /// A book read by ReadPDF: noOfPages is the document's page count, while textByPages holds
    /// only the pages that have text, so it can be shorter.
    /// </summary>
    public class PdfBooks
    {
        public string PdfName { get; set; }
        public string PdfPath { get; set; }
        public int noOfPages { get; set; }
        public List<string> textByPages { get; set; }
    }
}
