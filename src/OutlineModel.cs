using System.Collections.Generic;

namespace HandyOutliner
{
    // The bookmark tree of a document.
    public class OutlineModel
    {
        public readonly List<OutlineItem> Items = new List<OutlineItem>();
    }
}
