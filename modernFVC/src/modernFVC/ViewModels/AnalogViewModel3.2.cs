/*
 * Builds the analog input and output models for this device variant. Each model gets a title and a
 * set of XmlElement references, found in the device settings by their item number attribute, so
 * the models work on those setting nodes directly. Two inputs and two outputs are produced, each
 * set in a fresh ObservableCollection returned to the caller. Output models also get source value
 * lists, taken from their source elements once those elements are bound.
 */
using Configurator;
using ErrorProcessor;
using modernFVC.Common;
using modernFVC.Pages;
using System.Collections.ObjectModel;
using System.Windows;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// Differs from AnalogViewModel only in which settings items feed each input and output;
    /// everything else comes from the base class.
    /// </summary>
    public class AnalogViewModel3 : AnalogViewModel
    {
        public AnalogViewModel3(Device cfg, UiThread uiThread) : base(cfg, uiThread)
        {
        }

        /// <summary>
        /// Each lookup runs an XPath over the whole settings document and keeps the first item
        /// whose number matches. If none matches, SelectSingleNode returns null and the cast leaves
        /// that property null rather than throwing.
        /// </summary>
        protected override ObservableCollection<InputClaimModel> InitInputClaims()
        {
            var claims = new ObservableCollection<InputClaimModel>();

            // The first input binds a mode item, current and voltage limits, setup limits and an
            // actual-value item, with both current and voltage enabled.
            var inputClaim = new InputClaimModel()
            {
                Title = "Клемма 53",
                CurrentEnable = true,
                VoltageEnable = true,
                ModeEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-19']"),
                CurrentMinEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-12']"),
                CurrentMaxEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-13']"),
                CurrentActualValueEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-62']"),
                VoltageMinEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-10']"),
                VoltageMaxEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-11']"),
                SetupMinEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-14']"),
                SetupMaxEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-15']"),
            };

            // The second input has the same shape with its own item numbers, for example mode from
            // 6-29 instead of 6-19.
            var inputClaim2 = new InputClaimModel()
            {
                Title = "Клемма 54",
                CurrentEnable = true,
                VoltageEnable = true,
                ModeEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-29']"),
                CurrentMinEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-22']"),
                CurrentMaxEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-23']"),
                CurrentActualValueEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-64']"),
                VoltageMinEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-20']"),
                VoltageMaxEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-21']"),
                SetupMinEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-24']"),
                SetupMaxEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-25']"),
            };

            // The collection keeps the Add order, so this input comes first.
            claims.Add(inputClaim);
            claims.Add(inputClaim2);

            return claims;
        }

        /// <summary>
        /// Builds the two outputs the same way, but each one also needs its source lists filled
        /// after its elements are bound.
        /// </summary>
        protected override ObservableCollection<OutputClaimModel> InitOutputClaims()
        {
            var claims = new ObservableCollection<OutputClaimModel>();

            var outputClaim = new OutputClaimModel()
            {
                Title = "Клемма 45",
                ModeEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-70']"),
                AnalogSourceEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-71']"),
                DigitalSourceEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-72']"),
                ScaleMinEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-73']"),
                ScaleMaxEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-74']"),
                CurrentActualValueEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-79']"),
            };

            // This must run after the initializer, because GetItemValues1 is handed the element
            // just assigned; a null element from a failed lookup is passed on unchanged.
            outputClaim.AnalogSource = GetItemValues1(outputClaim.AnalogSourceEl);
            outputClaim.DigitalSource = GetItemValues1(outputClaim.DigitalSourceEl);

            // The second output takes its actual value from item 16-65.
            var outputClaim2 = new OutputClaimModel()
            {
                Title = "Клемма 42",
                ModeEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-90']"),
                AnalogSourceEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-91']"),
                DigitalSourceEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-92']"),
                ScaleMinEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-93']"),
                ScaleMaxEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='6-94']"),
                CurrentActualValueEl = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='16-65']"),
            };

            outputClaim2.AnalogSource = GetItemValues1(outputClaim2.AnalogSourceEl);
            outputClaim2.DigitalSource = GetItemValues1(outputClaim2.DigitalSourceEl);

            // This output is added first even though its title number is higher, so list order and
            // title order differ.
            claims.Add(outputClaim);
            claims.Add(outputClaim2);

            return claims;
        }
    }
}
