/*
 * A combo property that also carries an ILogic object and raises a change notification when that
 * object is replaced.
 */
using modernFVC.ViewModels;

namespace modernFVC.Common.PLC
{
    public class PlcPropety : XmlPropertyCombo
    {
        public ILogic Logic
        {
            get => logic;
            set
            {
                // Assigning an equal logic raises no notification.
                if (Equals(logic, value)) return;
                logic = value;
                OnPropertyChanged(nameof(Logic));
            }
        }
        public PlcPropety(ItemValue[] items) : base(items)
        {
            Items = items;
        }

        private ILogic logic;
    }
}
