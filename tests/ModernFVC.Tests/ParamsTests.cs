/*
 * Checks how parameter pages read the settings XML. ChangedParamsViewModel lists only parameters
 * whose read value differs from the default. BaseViewModel turns raw values into display text.
 * ParamRange and the validation rules bound an edited value, and a device Setting saves only after
 * its rules pass. Group wraps item snippets in a named group element and returns the inner items.
 */
using System.Linq;
using System.Xml;
using Configurator;
using mcfvc.Models.Validation;
using modernFVC.ViewModels;
using modernFVC.Views;
using Xunit;

namespace ModernFVC.Tests
{
    public class ParamsTests
    {
        private static XmlElement[] Group(string items)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<root><item name='Группа'>" + items + "</item></root>");
            return doc.SelectNodes("root/item/item").Cast<XmlElement>().ToArray();
        }

        [Fact]
        public void ChangedPageListsOnlyParametersThatDifferFromTheirDefault()
        {
            // 1-20 has default "5,5" and read "5.5", so values are compared as numbers rather than
            // text. 1-22 differs in read. 1-23 differs only in read1, is marked hide, and is not
            // listed.
            var group = Group("<item number='1-20' name='Мощность' default='5,5' read='5.5' read1='5.5' />" +
                              "<item number='1-22' name='Напряжение' default='400' read='380' read1='400' />" +
                              "<item number='1-23' name='Частота' default='50' read='50' read1='60' hide='1' />");

            var page = new ChangedParamsViewModel(new Device(), null, group);

            var row = Assert.Single(page.DataList);
            Assert.Equal("1-22", row.Number);
            Assert.False(row.IsDefault);
        }

        [Theory]
        [InlineData("template")]
        [InlineData("template3")]
        public void ReadoutsAreNotListedAsChanged(string name)
        {
            var doc = M01Tests.Template(name);
            // The selection holds 3-41 and the 16- group, twelve items in both templates, and all
            // get the same read value of 50.
            var group = doc.SelectNodes("root/item/item[@number='3-41' or starts-with(@number, '16-')]").Cast<XmlElement>().ToArray();
            foreach (var item in group)
                item.SetAttribute("read", "50");

            var page = new ChangedParamsViewModel(new Device(null) { settings = doc }, null, group);

            Assert.Equal(12, group.Length);
            // Only 3-41 is listed, so the 16- readouts are left out even though their read value
            // is set.
            Assert.Equal("3-41", Assert.Single(page.DataList).Number);
        }

        [Fact]
        public void RawValuesAreShownWithTheirText()
        {
            var item = Group("<item number='5-10' valuetype='' ><value raw='0' value='Нет' /><value raw='2' value='Пуск' /></item>" +
                             "<item number='9-01' valuetype='hex' />")[0];
            var hex = (XmlElement)item.NextSibling;

            // A raw value with a matching value child is shown as "[raw]-text", and one without a
            // match stays as the number. For hex, 6699 is 0x1A2B, shown as its high and low bytes,
            // "1a.2b".
            Assert.Equal("[2]-Пуск", BaseViewModel._ConvertToWorld(item, "2"));
            Assert.Equal("7", BaseViewModel._ConvertToWorld(item, "7"));
            Assert.Equal("1a.2b", BaseViewModel._ConvertToWorld(hex, "6699"));
        }

        [Fact]
        public void EditedValueMustFitStepAndRange()
        {
            // A bracketed number in the range refers to another parameter and is resolved through
            // the lookup. 4-14 gives "50.0", so the upper bound is 50. A reference the lookup
            // cannot resolve gives 0.
            var range = ParamRange.Parse("0-[4-14]", number => number == "4-14" ? "50.0" : null);

            Assert.Equal(0, range.Item1);
            Assert.Equal(50, range.Item2);
            Assert.True(new RangeValidationRule(range.Item2, false).Check("50"));
            Assert.False(new RangeValidationRule(range.Item2, false).Check("50.1"));
            // Spaces around the dash and a negative lower bound are accepted.
            Assert.Equal(-4999, ParamRange.Parse("-4999 - 4999", null).Item1);
            Assert.Equal(0, ParamRange.Parse("0-[9-99]", number => null).Item2);
            // MulValidationRule accepts only whole multiples of its step: 2.5 is not a multiple of
            // 1 but is a multiple of 0.1.
            Assert.False(new MulValidationRule(1).Check("2.5"));
            Assert.True(new MulValidationRule(1).Check("3"));
            Assert.True(new MulValidationRule(0.1).Check("2.5"));
        }

        [Fact]
        public void DeviceSettingIsSavedOnlyWhenItsRulesPass()
        {
            string saved = null;
            // The initial value 256 is outside 1..255, so Validate fails until a valid value is
            // set. Save passes the value to the callback given in the constructor.
            var address = new Setting("Адрес", "Общие настройки", "256", v => saved = v)
            {
                Validations = { new IsNumbersRule(), new IsRangeRule(1, 255) }
            };

            Assert.False(address.Validate());
            address.Value = "12";
            Assert.True(address.Validate());
            address.Save();
            Assert.Equal("12", saved);
        }
    }
}
