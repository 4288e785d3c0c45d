/*
 * Base for chart view models. It holds a replaceable ChartSettings object that raises a change
 * notification when swapped, and a helper that pans an OxyPlot axis so the newest data stays in
 * view.
 */
using OxyPlot;
using OxyPlot.Axes;

namespace modernFVC.ViewModels
{
    public class BaseChartViewModel : BaseViewModel
    {
        #region ChartSettings
        ChartSettings chartSettings = new ChartSettings();
        public ChartSettings ChartSettings
        {
            get { return chartSettings; }
            set
            {
                // ChartSettings does not override Equals, so this is a reference check: only
                // assigning a different instance raises the notification.
                if (Equals(chartSettings, value)) return;
                chartSettings = value;
                OnPropertyChanged(nameof(ChartSettings));
            }
        }
        #endregion

        public BaseChartViewModel(UiThread uiThread) : base(uiThread)
        {
        }

        /// <summary>
        /// Scale turns the data-space gap into the screen units Pan expects. Example: ActualMaximum
        /// 100 and DataMaximum 110 give a gap of -10, and panning by it moves the visible maximum
        /// to 110.
        /// </summary>
        protected void AutoScroll(Axis axis)
        {
            var diff = (axis.ActualMaximum - axis.DataMaximum) * axis.Scale;
            axis.Pan(diff);
        }
    }

    public class ChartSettings
    {
        private bool auto = true;
        public bool IsAutoModeEnable
        {
            get { return auto; }
            set { auto = value; }
        }
    }
}
