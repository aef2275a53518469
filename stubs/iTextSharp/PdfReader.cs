// Stand-in for iTextSharp 5 (not served by any registry): hands the work to PdfPig.
using UglyToad.PdfPig;

namespace iTextSharp.text.pdf
{
    public class PdfReader
    {
        internal readonly PdfDocument Document;

        /// <summary>
        /// Opens the file; a file that is not a PDF throws, as iTextSharp does.
        /// </summary>
        public PdfReader(string filename)
        {
            Document = PdfDocument.Open(filename);
        }

        public int NumberOfPages
        {
            get { return Document.NumberOfPages; }
        }

        public void Close()
        {
            Document.Dispose();
        }
    }
}
