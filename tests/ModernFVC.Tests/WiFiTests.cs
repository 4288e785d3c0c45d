/*
 * Tests how WiFiOperations carries settings between the program's settings document and two
 * parameter sets. ChangeValuesFromConfig copies the read and read1 values of each settings item
 * into the write attribute of the matching param in setup1 and setup2. ChangeValuesInConfig copies
 * them back after reading. Both private methods are called through reflection. Items are matched
 * on number and, where present, regidx.
 */
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using modernFVC.Common;
using Xunit;

namespace ModernFVC.Tests
{
    public class WiFiTests
    {
        /// <summary>
        /// Wraps the given items in one group item under a root, the same shape Item queries below.
        /// </summary>
        private static XmlDocument Settings(string items)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<root><item name='Группа'>" + items + "</item></root>");
            return doc;
        }

        private static XmlElement Item(XmlDocument doc, string number, string regidx = "")
        {
            // An empty regidx leaves the index out of the XPath, so the match is on number alone.
            // Passing "2" adds "and @regidx='2'" to the query.
            return (XmlElement)doc.SelectSingleNode("root/item/item[@number='" + number + "'" + (regidx == "" ? "" : " and @regidx='" + regidx + "'") + "]");
        }

        [Fact]
        public void WiFiWriteSendsBothSetupsOfTheSettingsAndReadPutsThemBack()
        {
            // Read and Write run in a WPF progress window: the rules they rest on, settings to the
            // two parameter sets (before WriteParams) and back (after ReadParams), are called here.
            void Rule(string name, params object[] args) => typeof(WiFiOperations)
                .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new WiFiOperations(), args);
            // Param 5-10 appears twice, with regidx 1 and 2, so the test can check that only the
            // indexed match takes the settings.
            const string set = "<root><group name='3'><param number='3-41' regidx='' write='' />" +
                               "<param number='5-10' regidx='1' write='' /><param number='5-10' regidx='2' write='' /></group></root>";
            var setup1 = XDocument.Parse(set);
            var setup2 = XDocument.Parse(set);

            Rule("ChangeValuesFromConfig", setup1, setup2,
                Settings("<item number='3-41' read='3' read1='5' /><item number='5-10' regidx='2' read='8' read1='10' />"));
            // This document has empty read attributes for the two known items, plus an item 1-99
            // that no param matches.
            var read = Settings("<item number='3-41' /><item number='5-10' regidx='2' /><item number='1-99' read='7' />");
            // The values go back in from the two setups: setup1 supplies read and setup2 supplies
            // read1, giving 3/5 and 8/10.
            Rule("ChangeValuesInConfig", setup1, setup2, read);

            Assert.Equal(new[] { "3", "5" }, new[] { Item(read, "3-41").GetAttribute("read"), Item(read, "3-41").GetAttribute("read1") });
            Assert.Equal(new[] { "8", "10" }, new[] { Item(read, "5-10", "2").GetAttribute("read"), Item(read, "5-10", "2").GetAttribute("read1") });
            // Item 1-99 has no matching param. Its read, which started as "7", ends up empty.
            Assert.Equal("", Item(read, "1-99").GetAttribute("read"));
        }
    }
}
