/*
 * Loads a .pdf or .txt file into a PdfBooks object holding its name, path, page count and a list
 * of cleaned text, with one entry per page that still has text after cleaning. PDF pages are read
 * one at a time through iTextSharp with simple text extraction, trimmed, and passed through
 * TextV.CleanText.GetCleanText. A text file is read whole and treated as a single page. Any
 * exception yields null rather than a partly filled result.
 */
using iTextSharp.text.pdf.parser;

using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;

namespace TextVoiceG.Common
{
    public static class ReadPDF
    {
        public static PdfBooks GetTextFromAllPages(string filePath)
        {
            PdfBooks ReturnPDF = new PdfBooks();
            PdfReader reader = null;
            try
            {

                string Extension = Path.GetExtension(filePath);

                // The extension test ignores case through ToLower; any extension other than .pdf
                // or .txt returns an empty PdfBooks with no fields set.
                if (Extension.ToLower() == ".pdf")
                {
                    reader = new PdfReader(filePath);
                    if (reader != null)
                    {
                        ReturnPDF.noOfPages = reader.NumberOfPages;
                        ReturnPDF.PdfPath = filePath;
                        ReturnPDF.PdfName = Path.GetFileName(filePath);
                        ReturnPDF.textByPages = new List<string>();

                        for (int pageNumber = 1; pageNumber <= reader.NumberOfPages; pageNumber++)
                        {
                            // iTextSharp numbers pages from 1 up to NumberOfPages inclusive, which
                            // is why the loop does not start at 0.
                            var ExtractPageText = Convert.ToString(PdfTextExtractor.GetTextFromPage(reader, pageNumber, new SimpleTextExtractionStrategy())).Trim();
                            if (!string.IsNullOrEmpty(ExtractPageText))
                            {
                                // Pages that are blank before or after cleaning are skipped, so
                                // textByPages can hold fewer entries than noOfPages.
                                ExtractPageText = TextV.CleanText.GetCleanText(ExtractPageText);

                                if (!string.IsNullOrEmpty(ExtractPageText))
                                {
                                    ReturnPDF.textByPages.Add(ExtractPageText);// store text in letters
                                }
                            }

                        }
                    }
                    reader.Close();
                }
                else if (Extension.ToLower() == ".txt")
                {
                    // The whole text file counts as one page, so at most one entry is added to
                    // textByPages.
                    ReturnPDF.noOfPages = 1;
                    ReturnPDF.PdfPath = filePath;
                    ReturnPDF.PdfName = Path.GetFileName(filePath);
                    ReturnPDF.textByPages = new List<string>();

                    var ExtractPageText = System.IO.File.ReadAllText(filePath);

                    if (!string.IsNullOrEmpty(ExtractPageText))
                    {
                        ExtractPageText = TextV.CleanText.GetCleanText(ExtractPageText.Trim());

                        if (!string.IsNullOrEmpty(ExtractPageText))
                        {
                            ReturnPDF.textByPages.Add(ExtractPageText);// store text in letters
                        }
                    }
                }

                return ReturnPDF;
            }
            catch (Exception ex)
            {
                // The reader is closed here too, so a failed page does not keep the file open.
                if (reader != null)
                {
                    reader.Close();
                }
                return null;
            }
        }

    }
}
