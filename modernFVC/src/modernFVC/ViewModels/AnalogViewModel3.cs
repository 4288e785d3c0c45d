/*
 * Binds two analog input terminals and two analog output terminals to parameter items in the
 * device's settings XML. Each claim model keeps direct references to the item elements. The
 * elements are found by their number attribute, so any edit made through a model acts on the
 * shared cfg.settings document. The two overrides build the input list and the output list. Output
 * claims also get selectable source lists read from the value children of their source elements.
 */
using Configurator;
using System.Collections.ObjectModel;
using System.Xml;

namespace modernFVC.ViewModels
{
    public class AnalogViewModel3 : AnalogViewModel
    {
        public AnalogViewModel3(Device cfg, UiThread uiThread) : base(cfg, uiThread)
        {
        }

        /// <summary>
        /// Builds the input list in a fixed order, terminal 53 first, then 54. Each
        /// SelectSingleNode searches the whole document and takes the first item with that number.
        /// When no such item exists it returns null, and the cast stores null in the model.
        /// </summary>
        protected override ObservableCollection<InputClaimModel> InitInputClaims()
        {
            var rst = new ObservableCollection<InputClaimModel>();
            // Both current and voltage are enabled for this terminal. The limits come from 6-xx
            // items, and the live reading comes from a 16-xx item.
            var c1 = new InputClaimModel
            {
                Title = "Клемма 53",
                CurrentEnable = true,
                VoltageEnable = true,
                ModeEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-19']"),
                CurrentMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-12']"),
                CurrentMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-13']"),
                CurrentActualValueEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-62']"),
                VoltageMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-10']"),
                VoltageMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-11']"),
                SetupMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-14']"),
                SetupMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-15']")
            };
            // Same layout as terminal 53, with every 6-xx number raised by ten (6-19 to 6-29, 6-12
            // to 6-22, and so on) and a different 16-xx reading.
            var c2 = new InputClaimModel
            {
                Title = "Клемма 54",
                CurrentEnable = true,
                VoltageEnable = true,
                ModeEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-29']"),
                CurrentMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-22']"),
                CurrentMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-23']"),
                CurrentActualValueEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-64']"),
                VoltageMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-20']"),
                VoltageMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-21']"),
                SetupMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-24']"),
                SetupMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-25']"),
            };
            rst.Add(c1);
            rst.Add(c2);
            return rst;
        }

        protected override ObservableCollection<OutputClaimModel> InitOutputClaims()
        {
            var rst = new ObservableCollection<OutputClaimModel>();
            // Output terminal 45 takes its mode, analog and digital source selectors, scale range
            // and live reading from items 6-70 to 6-74 and 16-79.
            var c1 = new OutputClaimModel
            {
                Title = "Клемма 45",
                ModeEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-70']"),
                AnalogSourceEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-71']"),
                DigitalSourceEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-72']"),
                ScaleMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-73']"),
                ScaleMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-74']"),
                CurrentActualValueEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-79']")
            };
            // GetItemValues1 reads the element's value children and parses each raw attribute as
            // an integer. A missing item or a non-numeric raw therefore throws while this list is
            // being built.
            c1.AnalogSource = GetItemValues1(c1.AnalogSourceEl);
            c1.DigitalSource = GetItemValues1(c1.DigitalSourceEl);
            rst.Add(c1);
            // Terminal 42 mirrors terminal 45, with each 6-7x number moved to 6-9x. It is added
            // after 45, so the list order is 45 and then 42.
            var c2 = new OutputClaimModel
            {
                Title = "Клемма 42",
                ModeEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-90']"),
                AnalogSourceEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-91']"),
                DigitalSourceEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-92']"),
                ScaleMinEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-93']"),
                ScaleMaxEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-94']"),
                CurrentActualValueEl = (XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-65']")
            };
            c2.AnalogSource = GetItemValues1(c2.AnalogSourceEl);
            c2.DigitalSource = GetItemValues1(c2.DigitalSourceEl);
            rst.Add(c2);
            return rst;
        }
    }
}
