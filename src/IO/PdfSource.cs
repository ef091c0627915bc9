/*
 * Copies a PDF's outline tree to and from an OutlineModel with PDFsharp, recursing over nested
 * outline collections on both sides. It converts between PDFsharp page objects and the model's
 * 1-based page numbers.
 */
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace HandyOutliner.IO
{
    // Reads and writes the outline of PDF documents through PDFsharp.
    public static class PdfSource
    {
        public static void Read(string path, OutlineModel outline)
        {
            PdfDocument document = PdfReader.Open(path, PdfDocumentOpenMode.Import);
            ReadItems(new List<PdfPage>(document.Pages), document.Outlines, outline.Items);
        }

        static void ReadItems(List<PdfPage> pages, PdfOutlineCollection outlines, List<OutlineItem> items)
        {
            foreach (PdfOutline pdfOutline in outlines)
            {
                // The page number is the destination's position in the page list plus one; a
                // destination not in the list gives IndexOf -1, so page 0.
                OutlineItem item = new OutlineItem { Title = pdfOutline.Title, Page = pages.IndexOf(pdfOutline.DestinationPage) + 1 };
                ReadItems(pages, pdfOutline.Outlines, item.Items);
                items.Add(item);
            }
        }

        // Replaces the outline and saves the document in place.
        public static void Write(string path, OutlineModel outline)
        {
            PdfDocument document = PdfReader.Open(path, PdfDocumentOpenMode.Modify);
            // Clearing first makes the model replace the existing bookmarks instead of adding to
            // them.
            document.Outlines.Clear();
            WriteItems(document, outline.Items, document.Outlines);
            document.Save(path);
        }

        static void WriteItems(PdfDocument document, List<OutlineItem> items, PdfOutlineCollection outlines)
        {
            foreach (OutlineItem item in items)
                WriteItems(document, item.Items, outlines.Add(item.Title, document.Pages[item.Page - 1]).Outlines);
        }
    }
}
