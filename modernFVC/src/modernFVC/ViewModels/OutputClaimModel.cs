/*
 * Holds the state of one output terminal for data binding: three mode flags, analog and digital
 * source lists with their current selections, a scale range and a live actual value. Most of these
 * are paired with the XmlElement they belong to. Every setter follows one pattern: compare with
 * the stored value, return early if equal, otherwise store the new value and raise PropertyChanged
 * through RaisePropertyChanged with the property's name. No setter validates, converts or writes
 * back to the XML, and nothing here links a plain value to its element, so whoever fills the model
 * must set both.
 */
using Configurator;
using System.ComponentModel;
using System.Xml;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// View model for one output terminal. The *El properties hold the parameter items from the
    /// device settings XML, and the plain properties hold the values shown and edited for them.
    /// </summary>
    public class OutputClaimModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Subscribers get the name produced by nameof, so renaming a property also changes the
        /// name that bindings must use.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Title

        private string title = null;
        public string Title
        {
            get { return title; }
            set
            {
                // string.Equals on two strings is ordinal and case-sensitive, and two nulls count
                // as equal. Example: null then null raises nothing, "abc" then "ABC" raises, and
                // null then "" also raises.
                if (string.Equals(title, value)) return;
                title = value;
                // The field is stored before the event is raised, so a handler reading Title
                // already sees the new value.
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        #endregion

        #region CurrentMode1Selected

        /// <summary>
        /// The three mode flags are independent. Setting one never clears the others.
        /// </summary>
        private bool currentMode1Selected = false;
        public bool CurrentMode1Selected
        {
            get { return currentMode1Selected; }
            set
            {
                if (currentMode1Selected == value) return;
                currentMode1Selected = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CurrentMode1Selected)));
            }
        }

        #endregion

        #region CurrentMode2Selected

        private bool currentMode2Selected = false;
        public bool CurrentMode2Selected
        {
            get { return currentMode2Selected; }
            set
            {
                if (currentMode2Selected == value) return;
                currentMode2Selected = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CurrentMode2Selected)));
            }
        }

        #endregion

        #region DigitalModeSelected

        private bool digitalModeSelected = false;
        /// <summary>
        /// This flag does not touch DigitalItemSelected or DigitalSource, so switching modes keeps
        /// the old selections.
        /// </summary>
        public bool DigitalModeSelected
        {
            get { return digitalModeSelected; }
            set
            {
                if (digitalModeSelected == value) return;
                digitalModeSelected = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(DigitalModeSelected)));
            }
        }

        #endregion

        #region ModeEl

        /// <summary>
        /// XmlElement does not override Equals, so only assigning a different node instance raises
        /// PropertyChanged.
        /// </summary>
        private XmlElement modeEl = null;
        public XmlElement ModeEl
        {
            get { return modeEl; }
            set
            {
                if (Equals(modeEl, value)) return;
                modeEl = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ModeEl)));
            }
        }

        #endregion

        #region AnalogSource

        /// <summary>
        /// Assigning a new array raises PropertyChanged even if its content is equal, because
        /// arrays compare by reference. Changing elements in place raises nothing.
        /// </summary>
        private ItemValue[] analogSource = null;
        public ItemValue[] AnalogSource
        {
            get { return analogSource; }
            set
            {
                if (Equals(analogSource, value)) return;
                analogSource = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(AnalogSource)));
            }
        }

        #endregion

        #region DigitalSource

        private ItemValue[] digitalSource = null;
        /// <summary>
        /// The same reference rule as AnalogSource applies. Replacing the list does not clear or
        /// check DigitalItemSelected, so the selection can refer to an item that is no longer in
        /// the new list.
        /// </summary>
        public ItemValue[] DigitalSource
        {
            get { return digitalSource; }
            set
            {
                if (Equals(digitalSource, value)) return;
                digitalSource = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(DigitalSource)));
            }
        }

        #endregion

        #region AnalogSourceEl

        private XmlElement analogSourceEl = null;
        /// <summary>
        /// Assigning the element does not rebuild AnalogSource or change the selection. The
        /// ItemValue list must be set separately.
        /// </summary>
        public XmlElement AnalogSourceEl
        {
            get { return analogSourceEl; }
            set
            {
                if (Equals(analogSourceEl, value)) return;
                analogSourceEl = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(AnalogSourceEl)));
            }
        }

        #endregion

        #region DigitalSourceEl

        private XmlElement digitalSourceEl = null;
        public XmlElement DigitalSourceEl
        {
            get { return digitalSourceEl; }
            set
            {
                if (Equals(digitalSourceEl, value)) return;
                digitalSourceEl = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(DigitalSourceEl)));
            }
        }

        #endregion

        #region AnalogItemSelected

        /// <summary>
        /// Equals(object, object) defers to ItemValue's own Equals. Without an override, the
        /// selection must be the same instance as an entry in AnalogSource to count as unchanged.
        /// </summary>
        private ItemValue analogItemSelected = null;
        public ItemValue AnalogItemSelected
        {
            get { return analogItemSelected; }
            set
            {
                // Example: assigning null while the field is already null returns early, and
                // assigning the same entry twice raises the event only once.
                if (Equals(analogItemSelected, value)) return;
                analogItemSelected = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(AnalogItemSelected)));
            }
        }

        #endregion

        #region DigitalItemSelected

        private ItemValue digitalItemSelected = null;
        public ItemValue DigitalItemSelected
        {
            get { return digitalItemSelected; }
            set
            {
                // The same equality rule as AnalogItemSelected applies to the digital selection.
                if (Equals(digitalItemSelected, value)) return;
                digitalItemSelected = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(DigitalItemSelected)));
            }
        }

        #endregion

        #region ScaleMin

        /// <summary>
        /// Comparing with == means assigning NaN always raises PropertyChanged, since NaN never
        /// equals itself.
        /// </summary>
        private double scaleMin = 0;
        public double ScaleMin
        {
            get { return scaleMin; }
            set
            {
                // Positive and negative zero compare equal, so changing 0 to -0.0 raises nothing
                // and keeps the old zero.
                if (scaleMin == value) return;
                scaleMin = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ScaleMin)));
            }
        }

        #endregion

        #region ScaleMax

        private double scaleMax = 0;
        /// <summary>
        /// ScaleMax is not checked against ScaleMin, so a minimum above the maximum is stored as
        /// given.
        /// </summary>
        public double ScaleMax
        {
            get { return scaleMax; }
            set
            {
                if (scaleMax == value) return;
                scaleMax = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ScaleMax)));
            }
        }

        #endregion

        #region ScaleMinEl

        private XmlElement scaleMinEl = null;
        public XmlElement ScaleMinEl
        {
            get { return scaleMinEl; }
            set
            {
                // Reassigning the same node raises nothing even if its attributes were changed in
                // the meantime.
                if (Equals(scaleMinEl, value)) return;
                scaleMinEl = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ScaleMinEl)));
            }
        }

        #endregion

        #region ScaleMaxEl

        private XmlElement scaleMaxEl = null;
        public XmlElement ScaleMaxEl
        {
            get { return scaleMaxEl; }
            set
            {
                if (Equals(scaleMaxEl, value)) return;
                scaleMaxEl = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ScaleMaxEl)));
            }
        }

        #endregion

        #region CurrentActualValue 
        private double currentActualValue = 0;
        /// <summary>
        /// The comparison is exact, so every tiny change in a polled reading raises an event.
        /// Example: 12.5 to 12.5000001 notifies, while 0 to -0.0 does not.
        /// </summary>
        public double CurrentActualValue
        {
            get { return currentActualValue; }
            set
            {
                if (currentActualValue == value) return;
                currentActualValue = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CurrentActualValue)));
            }
        }
        #endregion

        #region CurrentActualValueEl

        private XmlElement currentActualValueEl = null;
        public XmlElement CurrentActualValueEl
        {
            get { return currentActualValueEl; }
            set
            {
                // Only a different node instance raises PropertyChanged, so updating attributes on
                // the current node gives bindings no notice.
                if (Equals(currentActualValueEl, value)) return;
                currentActualValueEl = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CurrentActualValueEl)));
            }
        }

        #endregion

        /// <summary>
        /// The handler is read once by ?., so a subscriber removed concurrently cannot cause a null
        /// call. Handlers run on the thread that set the property.
        /// </summary>
        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Handlers run synchronously before the setter returns. An exception from a handler
            // leaves the setter after the field has already been changed.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
