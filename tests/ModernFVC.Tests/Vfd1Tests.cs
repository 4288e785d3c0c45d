/*
 * Tests the VFD1 view helpers. InverterStatus must turn a status word into exactly one true state
 * property. Errors must look up fault texts and give a generic entry for unknown codes.
 * FrequencySource must build its option lists from an embedded XML template and hand the chosen
 * option to a callback when that option's command runs.
 */
using System.Linq;
using System.Xml;
using modernFVC.Views.VFD1;
using Xunit;

namespace ModernFVC.Tests
{
    public class Vfd1Tests
    {
        [Theory]
        [InlineData(1, "RotationForward")]
        [InlineData(0x0101, "Error")]
        public void StatusWordSetsExactlyOneState(ushort word, string state)
        {
            var status = new InverterStatus(word);
            // The cast to bool assumes every public property of InverterStatus is a bool. A
            // property of any other type would make this line throw.
            var set = typeof(InverterStatus).GetProperties().Where(p => (bool)p.GetValue(status)).Select(p => p.Name);
            Assert.Equal(new[] { state }, set);
        }

        [Fact]
        public void FaultCodesGiveTheirTextsAndUnknownOnesAGenericEntry()
        {
            Assert.Equal("Err02: Перегрузка по току при разгоне", Errors.GetErrorInfo(2).DisplayText);
            // Code 20 has no entry of its own, so the display text is built from the number and
            // the cause is the generic one.
            var unknown = Errors.GetErrorInfo(20);
            Assert.Equal("Err20: Ошибка", unknown.DisplayText);
            Assert.Equal("Неизвестный код ошибки.", unknown.Cause);
        }

        [Fact]
        public void SourceOptionsComeFromTheTemplateAndReportThemselves()
        {
            var doc = new XmlDocument();
            using (var stream = typeof(Errors).Assembly.GetManifestResourceStream("Templates.templateVfd1_m01.xml"))
                doc.Load(stream);
            FrequencySource picked = null;
            // The callback stores the option it is given and returns true. Running an option's
            // command later shows which option reached the callback.
            var frequency = FrequencySource.ParseSeqList((XmlElement)doc.SelectSingleNode("//item[@number='0.07']"), s => { picked = s; return true; });
            var start = FrequencySource.ParseList((XmlElement)doc.SelectSingleNode("//item[@number='0.01']"), s => true);

            Assert.Equal(new[] { 0, 1, 2 }, frequency.Select(s => s.RawValue));
            Assert.Equal("RS-485", start.Single(s => s.RawValue == 2).DisplayValue);
            // Running the third option's command must pass that same object, not a copy, to the
            // callback.
            frequency[2].Command.Execute(null);
            Assert.Same(frequency[2], picked);
        }
    }
}
