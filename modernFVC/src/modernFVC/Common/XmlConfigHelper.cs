using System.Collections.Generic;
using System.Xml;

namespace modernFVC.Common
{
    /// <summary>
    /// Looks up parameter items ("item" elements with "number" and "regidx") in a device's settings
    /// document.
    /// </summary>
    public static class XmlConfigHelper
    {
        static readonly string[] ValueAttributes = { "read", "read1", "write" };

        /// <summary>
        /// Copies the values of every parameter of <paramref name="from"/> (setup 1, setup 2 and a
        /// pending write) onto the parameter with the same number and array index in
        /// <paramref name="to"/>. Parameters that only one of the documents has are left alone.
        /// </summary>
        public static void CopyReadValues(XmlDocument from, XmlDocument to)
        {
            var source = new Dictionary<string, XmlElement>();
            foreach (XmlElement item in from.SelectNodes("//item[@number]"))
            {
                var key = GetNumber(item) + "|" + GetArrayIndex(item);
                if (!source.ContainsKey(key))
                    source.Add(key, item);
            }

            foreach (XmlElement item in to.SelectNodes("//item[@number]"))
            {
                if (!source.TryGetValue(GetNumber(item) + "|" + GetArrayIndex(item), out var old))
                    continue;
                foreach (var attribute in ValueAttributes)
                    if (old.HasAttribute(attribute))
                        item.SetAttribute(attribute, old.GetAttribute(attribute));
            }
        }

        /// <summary>The first parameter with this number and array index, or null.</summary>
        public static XmlElement GetParam(XmlDocument doc, string number, int arrayIndex)
        {
            foreach (XmlElement item in doc.SelectNodes("//item[@number]"))
                if (GetNumber(item) == number && GetArrayIndex(item) == arrayIndex)
                    return item;
            return null;
        }

        public static string GetNumber(XmlElement item)
        {
            return item.GetAttribute("number");
        }

        /// <summary>The parameter groups: top-level items without an "id" (special menus have one).</summary>
        public static XmlNodeList GetAllGroups(XmlDocument doc)
        {
            return doc.SelectNodes("root/item[not(@id)]");
        }

        /// <summary>A parameter has two setups unless its "setups" attribute is "1".</summary>
        public static bool IsTwoSetups(XmlElement item)
        {
            return Configurator.DataFeeder.GetItemAttribute(item, "setups") != "1";
        }

        /// <summary>A linked parameter ("ref") keeps its value in the parameter it refers to.</summary>
        public static bool IsLinked(XmlElement item)
        {
            return item.GetAttribute("ref").Length != 0;
        }

        /// <summary>The value of setup 1 ("read").</summary>
        public static string GetRead0(this XmlElement item)
        {
            return Configurator.DataFeeder.GetItemAttribute(item, "read");
        }

        /// <summary>The value of setup 2 ("read1").</summary>
        public static string GetRead1(this XmlElement item)
        {
            return Configurator.DataFeeder.GetItemAttribute(item, "read1");
        }

        /// <summary>The "regidx" attribute; a parameter that is no array has index 0.</summary>
        public static int GetArrayIndex(XmlElement item)
        {
            int.TryParse(item.GetAttribute("regidx"), out var index);
            return index;
        }
    }
}
