/*
 * Exercises three things: the XmlElement checks that classify parameter items by their child
 * elements and valuetype attribute, the decimal/hex text conversions in SegmentedParamHelper, and
 * which device types report two setups. Item parses a snippet and returns its root element for the
 * checks.
 */
using System;
using System.Xml;
using Configurator;
using Configurator.Helpers;
using Xunit;

namespace Libraries.Tests.ConfiguratorTests
{
    public class HelperTests
    {
        private static XmlElement Item(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void RecognisesSegmentedAndHexParameters()
        {
            Assert.True(Item("<item><segment/></item>").CheckSegmentedParameter());
            // A value child placed before the segment makes the item not segmented.
            Assert.False(Item("<item><value/><segment/></item>").CheckSegmentedParameter());
            Assert.True(Item("<item valuetype='hex'/>").CheckTwoSegmentsParameter());
            Assert.True(Item("<item valuetype='hex1'/>").CheckTwoSegmentsHexParamParameter());
        }

        [Fact]
        public void ConvertsBetweenDecimalAndHexText()
        {
            // 300 is 0x12C, written as four lower-case hex digits after "0x". Text that is not a
            // number gives zero rather than an exception.
            Assert.Equal("0x012c", SegmentedParamHelper.ConvertDecToHexString("300"));
            Assert.Equal("0x0000", SegmentedParamHelper.ConvertDecToHexString("три"));
            Assert.Equal("300", SegmentedParamHelper.HexToDecString("0x012C"));
        }

        [Fact]
        public void RecognisesTheMotorAdaptationParameter()
        {
            Assert.True(Item("<item number='2.07' name='Тип автоподстройки электродвигателя'><value/></item>").CheckIsAdaptationParameter());
            // The number and name alone are not enough; the item must also have a value child.
            Assert.False(Item("<item number='2.07' name='Тип автоподстройки электродвигателя'/>").CheckIsAdaptationParameter());
        }

        [Fact]
        public void OnlyTheFirstFamilyHasTwoSetups()
        {
            Assert.True(new Device { DeviceType = DeviceType.fvc3 }.IsExistTwoSetups());
            Assert.False(new Device { DeviceType = DeviceType.VFD1_m01 }.IsExistTwoSetups());
            // A Device left at its default type makes IsExistTwoSetups throw a plain Exception.
            Assert.Throws<Exception>(() => new Device().IsExistTwoSetups());
        }
    }
}
