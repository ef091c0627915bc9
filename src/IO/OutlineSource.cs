/*
 * Picks a reader or writer by the path's extension and hands it the shared OutlineModel, then logs
 * through TraceOutput. Both methods test extensions in the same order: text, XML, djvused script,
 * DjVu, then PDF. Any other extension raises NotSupportedException before anything is logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HandyOutliner.IO
{
    // Reads and writes bookmarks in the format that the file's extension names.
    public static class OutlineSource
    {
        public static void ReadFromFile(string path, OutlineModel outline, params object[] options)
        {
            if (SourceFormat.IsFormatOf(path, ".txt"))
                TextSource.Read(path, outline, Array.Find(options, o => o is Encoding) as Encoding);
            else if (SourceFormat.IsFormatOf(path, ".xml"))
                XmlSource.Read(path, outline);
            else if (SourceFormat.IsFormatOf(path, ".dsed"))
                DsedSource.Read(File.ReadAllText(path), outline);
            else if (SourceFormat.IsDjVuDocument(path))
                DjVuSource.Read(path, outline);
            else if (SourceFormat.IsFormatOf(path, ".pdf"))
                PdfSource.Read(path, outline);
            else
                throw Unsupported(path);
            // The count covers all depths; for example, Intro with child Part A and grandchild
            // Deep, plus Second, counts 4.
            TraceOutput.Info(string.Format("{0} bookmarks read from {1}", Count(outline.Items), path));
        }

        public static void WriteToFile(string path, OutlineModel outline)
        {
            if (SourceFormat.IsFormatOf(path, ".txt"))
                TextSource.Write(path, outline);
            else if (SourceFormat.IsFormatOf(path, ".xml"))
                XmlSource.Write(path, outline);
            else if (SourceFormat.IsFormatOf(path, ".dsed"))
                File.WriteAllText(path, DsedSource.Format(outline));
            else if (SourceFormat.IsDjVuDocument(path))
                DjVuSource.Write(path, outline);
            else if (SourceFormat.IsFormatOf(path, ".pdf"))
                PdfSource.Write(path, outline);
            else
                throw Unsupported(path);
            TraceOutput.Info("Bookmarks written to " + path);
        }

        static Exception Unsupported(string path)
        {
            return new NotSupportedException("Unsupported file format: " + Path.GetFileName(path));
        }

        /// <summary>
        /// Adds each list's own length to the counts of all its children's subtrees, recursively.
        /// </summary>
        static int Count(List<OutlineItem> items)
        {
            int count = items.Count;
            foreach (OutlineItem item in items)
                count += Count(item.Items);
            return count;
        }
    }
}
