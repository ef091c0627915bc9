/*
 * One bookmark: its title, its page and its ordered child bookmarks.
 */
using System.Collections.Generic;

namespace HandyOutliner
{
    public class OutlineItem
    {
        public string Title;
        // 1-based
        public int Page;
        public readonly List<OutlineItem> Items = new List<OutlineItem>();
    }
}
