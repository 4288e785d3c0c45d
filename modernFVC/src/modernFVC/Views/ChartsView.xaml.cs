/*
 * Shows a live chart for a device. The constructor builds a ChartsViewModel around the plot and
 * its series, sets the write period to 1, initialises it, binds it as the data context and opens
 * the time axis on the last ten minutes. A mouse press on the plot turns off live mode, the wheel
 * zooms only the value axis, and a text box feeds a positive write period to the view model. Read
 * and write clicks each run the matching view model call inside a modal progress window that
 * shares a cancellation token.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace modernFVC.Views
{
    /// <summary>
    /// Interaction logic for ChartsView.xaml
    /// </summary>
    public partial class ChartsView : BaseView
    {
        private ChartsViewModel viewModel;
        public ChartsView(Device cfg)
        {
            InitializeComponent();

            viewModel = new ChartsViewModel(Plot, Plot.Series, cfg, new UiThread(Dispatcher));
            viewModel.WritePeriod = 1;
            this.Title = viewModel.Title;
            ViewModel = viewModel;
            ViewModel.Init();
            this.DataContext = ViewModel;

            Plot.Axes[1].IsZoomEnabled = false;
            // отображает 10 минут
            var axisX = Plot.Axes[0];
            DateTime now = DateTime.Now;
            // The time axis works in OLE Automation dates (days), so the window runs from ten
            // minutes before the current clock up to it, taken once at construction.
            var MINUTES_10 = now.AddMinutes(-10).ToOADate();
            var MINUTES_10_MAX = now.ToOADate();
            axisX.Minimum = MINUTES_10;
            axisX.Maximum = MINUTES_10_MAX;
            Plot.MouseWheel += Plot_MouseWheel1;
            Plot.ActualModel.MouseDown += ActualModel_MouseDown;
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
        }

        private void ActualModel_MouseDown(object sender, OxyPlot.OxyMouseEventArgs e)
        {
            viewModel.IsLiveMode = false;
        }

        /// <summary>
        /// The zoom factor builds up across wheel events and is passed whole to Zoom each time. For
        /// example, two upward notches give 1.01 × 1.01 = 1.0201, and one downward notch after that
        /// gives about 1.0099.
        /// </summary>
        private double yZoom = 1;
        private void Plot_MouseWheel1(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // обработаем только мышь над графиком
            if (!(sender is Plot plot))
                return;


            // Axes are in XAML order: [0] is the DateTimeAxis and [1] the LinearAxis, so the wheel
            // zooms the value axis.
            var valueAxis = plot.ActualModel.Axes[1];
            // ограничим (поэтому будем вычислять диапазоны по КООРДИНАТАМ канвы) 
            double xMax = Math.Abs(valueAxis.ScreenMax.X - valueAxis.ScreenMin.X);
            // Only positions with X strictly between 0 and the value axis's horizontal screen
            // extent zoom. Anything outside that span is ignored.
            if (e.GetPosition(plot).X > 0 && e.GetPosition(plot).X < xMax)
            {
                yZoom *= e.Delta > 0 ? 1.01 : 0.99;
                valueAxis.Zoom(yZoom);
                plot.InvalidatePlot(false);
            }
            // The event is marked handled even when no zoom happened, so the wheel never passes on
            // to outer controls.
            e.Handled = true;
        }

        private void Plot_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox textBox))
                return;
            if (textBox.Text == "")
                return;
            // Failed parsing leaves period at 0, so non-numbers, zero and negatives all reset the
            // box to "1". That reset raises this handler again with valid text.
            int.TryParse(textBox.Text, out var period);
            // viewModel stays null until the constructor assigns it after InitializeComponent.
            // Text changes raised before then only reset the box.
            if(period > 0 && viewModel != null)
            {
                viewModel.WritePeriod = period;
            }
            else
            {
                textBox.Text = "1";
                if (viewModel != null)
                    viewModel.WritePeriod = 1;
            }
            
        }

        protected override void ReadClick(object sender, EventArgs e)
        {

            base.ReadClick(sender, e);

            var vm = ViewModel as ChartsViewModel;
            var cts = new CancellationTokenSource();
            
            new ProgressWindow("Чтение данных", 0, 20,
                async window =>
                {
                    // Progress<int> forwards each reported step to the window's Value, which the
                    // window bounds to 0–20.
                    vm.ReadData(SetupN.Setup1,
                        new Progress<int>((i) => window.Value = i), cts.Token
                    );
                    await Task.Delay(100);

                }, cts)
            { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog(
                App.GetLastWindow()
                );
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            var vm = ViewModel as ChartsViewModel;
            var cts = new CancellationTokenSource();

            new ProgressWindow("Запись данных", 0, 20,
                async window =>
                {
                    // The same pattern as reading applies here, with WriteData and the shared
                    // token.
                    vm.WriteData(SetupN.Setup1,
                        new Progress<int>((i) => window.Value = i), cts.Token
                    );
                    await Task.Delay(100);

                }, cts)
            { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog(
                App.GetLastWindow()
                );
        }
    }
}
