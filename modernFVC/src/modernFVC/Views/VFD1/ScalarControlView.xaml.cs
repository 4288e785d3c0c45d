/*
 * Code-behind for the V/f screen. It builds a ScalarControlViewModel from the device
 * configuration, gives it a UiThread around this view's Dispatcher, and makes it the data context.
 * On load it reads at once by reusing the Read handler. Read and Write each open a ProgressWindow
 * that runs the view model's ReadData or WriteData for Setup1, sending progress into the window's
 * Value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;
using modernFVC.ViewModels.VFD1;

namespace modernFVC.Views.VFD1 {
    public partial class ScalarControlView {
        public ScalarControlView(Device cfg) {
            Title = "V/f";
            InitializeComponent();
            // This runs after InitializeComponent, so XAML elements exist before the view model
            // and data context are attached.
            ViewModel = new ScalarControlViewModel(cfg, new UiThread(Dispatcher));
            DataContext = ViewModel;
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            
            // The null sender and args mean both this override and the base handler must accept
            // nulls.
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e) {
            base.ReadClick(sender, e);
            var vm = ViewModel as ScalarControlViewModel;
            // Each operation gets a new token source, so cancelling one dialog cannot touch a
            // later read or write.
            var cts = new CancellationTokenSource();
            // The dialog shows progress from 0 to 20 and reads setup Setup1. The same token source
            // goes to the dialog and to ReadData, so cancelling in the dialog signals the read.
            var progress = new ProgressWindow("Чтение данных", 0, 20, async window => {
                vm.ReadData(SetupN.Setup1, new Progress<int>(i => window.Value = i), cts.Token);

                await Task.Delay(100);
            }, cts) {
                Owner = Window.GetWindow(this)
            };
            progress.ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e) {
            base.ReadClick(sender, e);
            var vm = ViewModel as ScalarControlViewModel;
            var cts = new CancellationTokenSource();
            // Write uses the same 0–20 range and Setup1 as Read, with its own token source.
            var progress = new ProgressWindow("Запись данных", 0, 20,  async window => {
                vm.WriteData(SetupN.Setup1, new Progress<int>(i => window.Value = i), cts.Token);
                await Task.Delay(100);
            },cts) {
                Owner = Window.GetWindow(this)
            };
            progress.ShowDialog(App.GetLastWindow());
        }
    }
}
