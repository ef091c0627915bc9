/*
 * Maps each item element and its title and page attributes to an OutlineItem and back, with
 * children nested as child item elements. Reading ignores the root's name and any other elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace HandyOutliner.IO
{
    // Bookmarks as nested item elements of an outline element.
    public static class XmlSource
    {
        public static void Read(string path, OutlineModel outline)
        {
            ReadItems(XDocument.Load(path).Root, outline.Items);
        }

        static void ReadItems(XElement parent, List<OutlineItem> items)
        {
            foreach (XElement element in parent.Elements("item"))
            {
                // A missing title attribute gives a null title through the string cast, while a
                // missing page attribute makes the int cast throw.
                OutlineItem item = new OutlineItem { Title = (string)element.Attribute("title"), Page = (int)element.Attribute("page") };
                ReadItems(element, item.Items);
                items.Add(item);
            }
        }

        public static void Write(string path, OutlineModel outline)
        {
            new XElement("outline", ToElements(outline.Items)).Save(path);
        }

        static IEnumerable<XElement> ToElements(List<OutlineItem> items)
        {
            foreach (OutlineItem item in items)
                yield return new XElement("item", new XAttribute("title", item.Title), new XAttribute("page", item.Page), ToElements(item.Items));
        }
    }
}
