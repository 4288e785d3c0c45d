/*
 * Checks that a PLC Comparator loads its three parts from one attribute of the settings items and
 * writes them to another: it reads from "read" and stores to "read1". The combo parts hold the
 * position of a value in the item's list, while the XML holds the raw code.
 */
using System.Xml;
using modernFVC.Common;
using modernFVC.Common.PLC;
using modernFVC.ViewModels;
using Xunit;

namespace ModernFVC.Tests
{
    public class PlcTests
    {
        [Fact]
        public void ComparatorIsLoadedFromOneSetupAndStoredToTheOther()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<root><item number='13-10' read='4'><value raw='0' value='Откл.' /><value raw='4' value='Ток' /></item>"
                + "<item number='13-11' read='2'><value raw='0' value='&lt;' /><value raw='1' value='=' /><value raw='2' value='&gt;' /></item>"
                + "<item number='13-12' read='12.5' /></root>");
            PlcPropety Combo(string number) => new PlcPropety(BaseViewModel.GetItemValues1(Item(doc, number)))
            {
                XmlElement = Item(doc, number), Serializer = XmlSerializers.ComboSerializer, Deserializer = XmlSerializers.ComboDeserializer
            };
            var comparator = new Comparator
            {
                Operand = Combo("13-10"),
                Operator = Combo("13-11"),
                CompareValue = new XmlProperty<double> { XmlElement = Item(doc, "13-12"), Serializer = XmlSerializers.DoubleSerializer, Deserializer = XmlSerializers.DoubleDeserializer }
            };

            comparator.Deserialize("read");
            // Operand's read value 4 is the raw code of the second list entry, so its value is 1.
            // Operator's read value 2 sits at position 2.
            Assert.Equal(1, comparator.Operand.Value);
            Assert.Equal(2, comparator.Operator.Value);
            Assert.Equal(12.5, comparator.CompareValue.Value);

            comparator.Operator.Value = 0;
            comparator.Serialize("read1");
            // Serializing maps positions back to raw codes: position 1 of 13-10 writes "4", and
            // the changed operator writes "0".
            Assert.Equal("4", Item(doc, "13-10").GetAttribute("read1"));
            Assert.Equal("0", Item(doc, "13-11").GetAttribute("read1"));
            Assert.Equal("12.5", Item(doc, "13-12").GetAttribute("read1"));
        }

        /// <summary>
        /// The number is placed inside the quotes of the XPath, so it must not contain an
        /// apostrophe.
        /// </summary>
        private static XmlElement Item(XmlDocument doc, string number) => (XmlElement)doc.SelectSingleNode("//item[@number='" + number + "']");
    }
}
