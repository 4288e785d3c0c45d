/*
 * Lists the parameters a device settings document offers for charts, and caps how many chart lines
 * can be shown at the same time.
 */
using System.Collections.Generic;
using System.Xml;
using Configurator;

namespace modernFVC.Common
{
    /// <summary>
    /// Параметры, которые можно показать на графиках: пункты меню "charts" шаблона устройства
    /// (bydefault="1" — показывать сразу), и сколько линий видно одновременно.
    /// </summary>
    public static class ChartCatalog
    {
        public const int MaxLines = 8;

        public class Entry
        {
            public string Name { get; set; }
            public XmlElement XmlElement { get; set; }
            public bool ByDefault { get; set; }
        }

        public static IList<Entry> Build(XmlDocument settings)
        {
            var list = new List<Entry>();
            // Takes the direct child items of any item whose id is charts, in document order; if
            // there is none, the list is empty.
            foreach (XmlElement item in settings.SelectNodes("//item[@id='charts']/item"))
                list.Add(new Entry { Name = DataFeeder.GetItemAttribute(item, "name"), XmlElement = item, ByDefault = item.GetAttribute("bydefault") == "1" });
            return list;
        }

        public static bool CanEnable(int enabledOthers, out string error)
        {
            // Example: with 7 other lines enabled one more is allowed; with 8 it is refused and
            // error carries the message.
            error = enabledOthers < MaxLines ? null : "Одновременно можно показать не более " + MaxLines + " графиков";
            return error == null;
        }
    }
}
