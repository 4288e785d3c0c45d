/*
 * Gives chart view models a ChartSettings property that raises change notification, with auto mode
 * on by default. It also provides a helper that pans an OxyPlot axis by the gap between its
 * visible maximum and its data maximum.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.Pages;
using System.Windows;
using Panel = modernFVC.Pages.Panel;

namespace modernFVC.ViewModels
{
    public class BaseChartViewModel : BaseViewModel
    {
        public ChartSettings ChartSettings
        {
            get { return _chartSettings; }
            set
            {
                // ChartSettings does not override Equals, so this compares references, and only a
                // different instance raises the notification.
                if (Equals(_chartSettings, value))
                {
                    return;
                }

                _chartSettings = value;
                OnPropertyChanged(nameof(ChartSettings));
            }
        }
        private ChartSettings _chartSettings = new ChartSettings();
        
        public BaseChartViewModel(UiThread uiThread) : base(uiThread)
        {
        }

        protected void AutoScroll(OxyPlot.Axes.Axis axis)
        {
            // Scale turns data units into screen units: ActualMaximum 100, DataMaximum 120 and
            // Scale 2 give -40, which Pan then applies.
            double transformPan = (axis.ActualMaximum - axis.DataMaximum) * axis.Scale;
            axis.Pan(transformPan);
        }
    }

    public class ChartSettings
    {
        public bool IsAutoModeEnable { get; set; } = true;
    }
}
