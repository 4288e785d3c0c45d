/*
 * Checks the m01 templates and the helpers behind the m01 pages. ParamLookup finds items by number
 * or register address and reads project values as numbers. PidAdvice scales readings, decides
 * which PID values may be written and which setup notes to show. InverterStatus decodes the status
 * bits, and ErrorMessages loads the fault list for a device type. Template is shared with
 * ParamsTests and loads an embedded template from the application assembly.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Configurator;
using modernFVC.Perform;
using modernFVC.ViewModels.m01;
using modernFVC.Views.m01;
using Xunit;

namespace ModernFVC.Tests
{
    public class M01Tests
    {
        internal static XmlDocument Template(string name)
        {
            var doc = new XmlDocument();
            // The resource name is "Templates." followed by the template name and ".xml"; a wrong
            // name returns a null stream.
            using (var stream = typeof(ParamLookup).Assembly.GetManifestResourceStream("Templates." + name + ".xml"))
                doc.Load(stream);
            return doc;
        }

        [Theory]
        [InlineData("template_m01")]
        [InlineData("template3_m01")]
        [InlineData("template0_m01")]
        public void ParameterGnnSitsAtRegisterGTimes256PlusNn(string name)
        {
            var doc = Template(name);
            foreach (XmlElement item in doc.SelectNodes("//item[@number]"))
            {
                // Only numbers of the form group followed by two digits are checked, and others
                // are skipped. For 13.01 the address is (13 << 8) + 1 = 3329, which ByAddress must
                // then find.
                var m = Regex.Match(item.GetAttribute("number"), @"^(\d+)\.(\d\d)$");
                if (m.Success)
                    Assert.Equal((int.Parse(m.Groups[1].Value) << 8) + int.Parse(m.Groups[2].Value), int.Parse(item.GetAttribute("dec")));
            }
            Assert.Equal("13.01", ParamLookup.ByAddress(doc, 3329).GetAttribute("number"));
        }

        [Fact]
        public void ProjectValuesAreReadAsNumbers()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<root><item number='13.00' dec='3328' read='6' /><item number='5.50' dec='1330' read='12,5' /><item number='1.01' dec='257' /></root>");

            // "6" and "12,5" both parse, with the comma taken as a decimal separator. A missing
            // attribute and a missing item both give null rather than an exception.
            Assert.Equal(6, ParamLookup.ProjectNumber(ParamLookup.ByAddress(doc, 3328), "read"));
            Assert.Equal(12.5, ParamLookup.ProjectNumber(ParamLookup.ByNumber(doc, "5.50"), "read"));
            Assert.Null(ParamLookup.ProjectNumber(ParamLookup.ByAddress(doc, 257), "read"));
            Assert.Null(ParamLookup.ProjectNumber(ParamLookup.ByAddress(doc, 258), "read"));
        }

        [Fact]
        public void RawRegisterValuesAreScaledByMul()
        {
            // The raw value is multiplied by mul: 1234 × 0.1 = 123.4. An empty mul leaves 7 as it
            // is.
            Assert.Equal("123.4", PidAdvice.ProjectReading(1234, "0.1"));
            Assert.Equal("7", PidAdvice.ProjectReading(7, ""));
        }

        [Fact]
        public void SetpointAndFeedbackAreWrittenOnlyFromTheirModbusModes()
        {
            Assert.True(PidAdvice.CanWriteSetpoint(PidAdvice.SetpointFromPanel));
            Assert.True(PidAdvice.CanWriteSetpoint(PidAdvice.SetpointFromRs485));
            Assert.False(PidAdvice.CanWriteSetpoint(1));
            Assert.False(PidAdvice.CanWriteFeedback(0));
            // The setpoint is shown only when it comes from the panel; when it comes from RS485
            // nothing is shown.
            Assert.Equal(12.5, PidAdvice.ShownSetpoint(PidAdvice.SetpointFromPanel, 12.5));
            Assert.Null(PidAdvice.ShownSetpoint(PidAdvice.SetpointFromRs485, 12.5));
        }

        [Fact]
        public void NotesTellWhatKeepsThePidPageFromWorking()
        {
            // With every argument -1 there are no notes. There are none either with RS485 start,
            // the PID frequency source, AI1 at 4-20 mA and 20. The (0, 4, ..., 0) combination
            // yields three.
            Assert.Empty(PidAdvice.Build(-1, -1, -1, -1));
            Assert.Empty(PidAdvice.Build(PidAdvice.StartSourceRs485, PidAdvice.FrequencySourcePid, PidAdvice.Ai1Current4To20, 20));
            Assert.Equal(3, PidAdvice.Build(0, 4, PidAdvice.Ai1Current4To20, 0).Count);
        }

        [Fact]
        public void StatusBitsTellTheFaultOfAStoppedOrRunningDrive()
        {
            Assert.False(new InverterStatus(0).IsFaulty);
            // 0x0011 sets two bits, which together read as faulty and running but not
            // accelerating. 0 reads as not faulty.
            var status = new InverterStatus(0x0011);
            Assert.True(status.IsFaulty);
            Assert.True(status.IsRunning);
            Assert.False(status.IsAccelerating);
        }

        [Fact]
        public void EachM01DriveGetsItsErrorList()
        {
            var single = ErrorMessages.Load(DeviceType.fvc_m01);
            var three = ErrorMessages.Load(DeviceType.fvc3_m01);

            // Single requires id 1 to appear once in the list, and that entry has exactly one
            // cause.
            var first = single.Single(m => m.Id == 1);
            Assert.Equal("E.OC1", first.Code);
            Assert.Equal("Увеличить время разгона", first.Causes.Single().Solution);
            Assert.Contains(three, m => m.Type == MessageType.Warning);
            // The two drive types load lists of different lengths, and only the fvc3_m01 list is
            // required to hold a warning entry.
            Assert.NotEqual(single.Count, three.Count);
        }
    }
}
