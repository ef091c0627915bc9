/*
 * Decides formats from the path's last extension only, compared without regard to case. So
 * Book.PDF counts as a PDF, toc.txt.xml counts as XML, and both .djvu and .djv count as DjVu.
 */
using System;
using System.IO;

namespace HandyOutliner.IO
{
    public static class SourceFormat
    {
        public static bool IsFormatOf(string path, string extension)
        {
            return string.Equals(Path.GetExtension(path), extension, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsDjVuDocument(string path)
        {
            return IsFormatOf(path, ".djvu") || IsFormatOf(path, ".djv");
        }

        // Documents are updated in place.
        public static bool IsDocumentFormat(string path)
        {
            return IsFormatOf(path, ".pdf") || IsDjVuDocument(path);
        }
    }
}
