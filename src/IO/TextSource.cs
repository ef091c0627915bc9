/*
 * Builds a bookmark tree from text lines in two passes. The first counts lines led by tabs and
 * lines led by an index for OptionsHandler, which may choose the level detection or cancel. The
 * second takes the title and page from each line and hangs the item by its level. Write uses one
 * tab per depth and a tab before the page, which tab detection reads back into the same tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace HandyOutliner.IO
{
    // Bookmarks in plain text: one a line, its page number at the end.
    public static class TextSource
    {
        public enum DetectLevelBy
        {
            Auto,
            TabCharacter,
            Indexes,
            None
        }

        public struct ReadOptions
        {
            public DetectLevelBy LevelsDetection;
        }

        public struct Statistic
        {
            public int LinesStartingWithTab;
            public int LinesStartingWithIndex;
        }

        public delegate bool ReadOptionsHandler(ref Statistic statistic, ref ReadOptions options);

        // Called before the lines are read; false stops the read.
        public static ReadOptionsHandler OptionsHandler;

        /// <summary>
        /// "1. A", "1.2 B" and "1.2.3. C" match; "12 A" has no dot and does not.
        /// </summary>
        static readonly Regex IndexPattern = new Regex(@"^(\d+\.)+(\d+)?\s");
        /// <summary>
        /// For example, "Part A .... 2" gives title "Part A" and page 2, because the lazy title
        /// stops before the last run of spaces or dots.
        /// </summary>
        static readonly Regex PagePattern = new Regex(@"^(.*?)[\s.]+(\d+)$");

        public static void Read(string path, OutlineModel outline, Encoding encoding)
        {
            string[] lines = encoding == null ? File.ReadAllLines(path) : File.ReadAllLines(path, encoding);
            Statistic statistic = new Statistic();
            foreach (string line in lines)
            {
                if (line.StartsWith("\t"))
                    statistic.LinesStartingWithTab++;
                if (IndexPattern.IsMatch(line.TrimStart()))
                    statistic.LinesStartingWithIndex++;
            }
            ReadOptions options = new ReadOptions { LevelsDetection = DetectLevelBy.Auto };
            // Returning false leaves the model untouched.
            if (OptionsHandler != null && !OptionsHandler(ref statistic, ref options))
                return;

            DetectLevelBy detection = options.LevelsDetection;
            if (detection == DetectLevelBy.Auto)
                detection = statistic.LinesStartingWithTab > 0 ? DetectLevelBy.TabCharacter
                    : statistic.LinesStartingWithIndex > 0 ? DetectLevelBy.Indexes : DetectLevelBy.None;
            TraceOutput.Verbose("Levels detection: " + detection);

            // The last item at each depth, from the top
            List<OutlineItem> parents = new List<OutlineItem>();
            foreach (string line in lines)
            {
                // Trimming keeps the tabs out of the title; the level is still taken from the
                // untrimmed line.
                string text = line.Trim();
                if (text.Length == 0)
                    continue;
                Match match = PagePattern.Match(text);
                if (!match.Success)
                {
                    TraceOutput.Warning("No page number, line skipped: " + text);
                    continue;
                }
                OutlineItem item = new OutlineItem { Title = match.Groups[1].Value, Page = int.Parse(match.Groups[2].Value) };
                // Clamping lets a line sit at most one level below the previous one; for example,
                // a line at level 0 followed by one with two tabs lands at level 1.
                int level = Math.Min(GetLevel(line, detection), parents.Count);
                // Dropping the deeper entries makes parents[level - 1] the nearest earlier item
                // one level up.
                parents.RemoveRange(level, parents.Count - level);
                (level == 0 ? outline.Items : parents[level - 1].Items).Add(item);
                parents.Add(item);
            }
        }

        static int GetLevel(string line, DetectLevelBy detection)
        {
            if (detection == DetectLevelBy.TabCharacter)
                return line.Length - line.TrimStart('\t').Length;
            Match index = IndexPattern.Match(line.TrimStart());
            if (detection == DetectLevelBy.Indexes && index.Success)
                return index.Groups[1].Captures.Count + (index.Groups[2].Success ? 1 : 0) - 1;
            return 0;
        }

        public static void Write(string path, OutlineModel outline)
        {
            StringBuilder text = new StringBuilder();
            WriteItems(text, outline.Items, 0);
            File.WriteAllText(path, text.ToString());
        }

        static void WriteItems(StringBuilder text, List<OutlineItem> items, int depth)
        {
            foreach (OutlineItem item in items)
            {
                text.Append('\t', depth).Append(item.Title).Append('\t').Append(item.Page).AppendLine();
                WriteItems(text, item.Items, depth + 1);
            }
        }
    }
}
