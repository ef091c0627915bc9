/*
 * Parses and writes the djvused outline script, in which each item is a nested list of title,
 * "#page" and child lists. Read moves one cursor through the text by calling Next, which returns
 * either one punctuation character or a decoded string. ReadItems recurses once per level, and
 * Format writes the same shape back.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace HandyOutliner.IO
{
    // The outline script of djvused: (bookmarks ("Title" "#page" children...) ...)
    public class DsedSource
    {
        string text;
        int position;

        public static void Read(string text, OutlineModel outline)
        {
            // A document without an outline gives no text
            if (text.Trim().Length > 0)
                new DsedSource { text = text, position = text.IndexOf("bookmarks") + 9 }.ReadItems(outline.Items);
        }

        void ReadItems(List<OutlineItem> items)
        {
            // The loop stops on the first token that is not "(", which is the ")" closing the
            // enclosing list, so each recursion consumes its own closing parenthesis.
            while (Next() == "(")
            {
                OutlineItem item = new OutlineItem { Title = Next(), Page = int.Parse(Next().TrimStart('#')) };
                ReadItems(item.Items);
                items.Add(item);
            }
        }

        // A parenthesis or the value of a string, whose escapes stand for bytes of UTF-8
        string Next()
        {
            while (char.IsWhiteSpace(text[position]))
                position++;
            char c = text[position++];
            if (c != '"')
                return c.ToString();
            List<byte> bytes = new List<byte>();
            while ((c = text[position++]) != '"')
            {
                // A backslash and a digit start three octal digits for one byte; for example,
                // \303\251 gives bytes 195 and 169, which decode together to é.
                if (c == '\\' && char.IsDigit(text[position]))
                {
                    bytes.Add(Convert.ToByte(text.Substring(position, 3), 8));
                    position += 3;
                    continue;
                }
                if (c == '\\')
                    c = text[position++];
                // Plain characters also become UTF-8 bytes, so they and the octal escapes join
                // into one sequence that is decoded once at the end.
                bytes.AddRange(Encoding.UTF8.GetBytes(c.ToString()));
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        public static string Format(OutlineModel outline)
        {
            StringBuilder text = new StringBuilder("(bookmarks");
            FormatItems(text, outline.Items, " ");
            return text.AppendLine(")").ToString();
        }

        static void FormatItems(StringBuilder text, List<OutlineItem> items, string indent)
        {
            foreach (OutlineItem item in items)
            {
                text.AppendLine().Append(indent).Append("(\"");
                foreach (byte b in Encoding.UTF8.GetBytes(item.Title))
                {
                    // Bytes from 128 up become octal escapes, which always have three digits (128
                    // to 255 is 200 to 377 in octal), matching what Next reads back.
                    if (b >= 128)
                        text.Append('\\').Append(Convert.ToString(b, 8));
                    else
                        text.Append(b == '"' || b == '\\' ? "\\" : "").Append((char)b);
                }
                text.Append("\" \"#").Append(item.Page).Append('"');
                FormatItems(text, item.Items, indent + " ");
                text.Append(')');
            }
        }
    }
}
