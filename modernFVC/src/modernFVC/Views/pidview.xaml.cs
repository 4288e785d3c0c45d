/*
 * Hosts the PID screen: the constructor picks PidViewModel3 or PidViewModel by version3 and binds
 * it, and a read starts as soon as the view loads. Read and write each ask for a setup number in
 * SelectNumberWindow. Each then runs the view model's ReadData or WriteData inside a modal
 * ProgressWindow with range 0 to 20, whose value follows the progress reports.
 */
using modernFVC.Common;
using modernFVC.ViewModels;
using System;
using System.Windows.Controls;

namespace modernFVC.Views
{
    /// <summary>
    /// Interaction logic for PidView.xaml
    /// </summary>
    public partial class PidView : BaseView
    {
        public PidView(bool version3, Configurator.Device dev, UiThread thread)
        {
            InitializeComponent();
            // The view model receives the Plot control and the UI thread helper along with the
            // device.
            PidViewModel vm = version3 ? new PidViewModel3(this.Plot, dev, thread) : new PidViewModel(this.Plot, dev, thread);
            this.Title = vm.Title;
            ViewModel = vm;
            vm.Init();
            DataContext = ViewModel;
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);

            // Loading runs the same path as the Read button, so the setup selector appears as soon
            // as the view opens.
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            var vm = ViewModel as PidViewModel;
            var selector = new SelectNumberWindow( vm.SetupNumber );
            selector.Owner = System.Windows.Window.GetWindow( this );

            var result = selector.ShowDialog(App.GetLastWindow());
            // A cancelled or closed selector leaves the data as it was.
            if(!result.HasValue || !result.Value)
            {
                return;
            }

            // The same source goes to both the progress window and ReadData.
            var source = new System.Threading.CancellationTokenSource();
            var progressWindow = new ProgressWindow("Чтение данных", 0, 20, 
                async window => 
                { 
                    vm.ReadData(selector.SelectedSetupNumber, new Progress<int>(i => window.Value = i), source.Token); 
                    await System.Threading.Tasks.Task.Delay(100);
                },
                source);
            progressWindow.Owner = System.Windows.Window.GetWindow(this);
            progressWindow.ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            var vm = ViewModel as PidViewModel;
            // Writing uses the same setup selection as reading, starting from the view model's
            // SetupNumber.
            var selector = new SelectNumberWindow( vm.SetupNumber );
            selector.Owner = System.Windows.Window.GetWindow( this );
            var result = selector.ShowDialog(App.GetLastWindow());
            // A cancelled or closed selector writes nothing.
            if(!result.HasValue || !result.Value)
            {
                return;
            }

            // The same source goes to both the progress window and WriteData.
            var source = new System.Threading.CancellationTokenSource();
            var progressWindow = new ProgressWindow("Запись данных", 0, 20, 
                async window => 
                { 
                    vm.WriteData(selector.SelectedSetupNumber, new Progress<int>(i => window.Value = i), source.Token); 
                    await System.Threading.Tasks.Task.Delay(100);
                },
                source);
            progressWindow.Owner = System.Windows.Window.GetWindow(this);
            progressWindow.ShowDialog(App.GetLastWindow());
        }
    }
}
