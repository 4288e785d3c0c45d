/*
 * Code-behind for the AI/AO screen, which takes an AnalogViewModel from the fvc3 namespace. It
 * sets the view model and data context before InitializeComponent and reads as soon as it loads.
 * Read and Write open a ProgressWindow that runs ReadData or WriteData on Setup1, shows progress
 * from 0 to 20, and can be cancelled through a shared token source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;
using modernFVC.ViewModels.m01;
using AnalogViewModel = modernFVC.ViewModels.m01.fvc3.AnalogViewModel;

namespace modernFVC.Views.m01 {
    /// <summary>
    /// Аналоговые входы
    /// </summary>
    public partial class AnalogView : BaseView {
        public AnalogView(AnalogViewModel vm) {
            Title = "AI/AO";
            ViewModel = vm;
            // Because DataContext is set before InitializeComponent, bindings created while the
            // XAML loads already resolve against the view model.
            DataContext = vm;

            InitializeComponent();
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e) {
            base.ReadClick(sender, e);
            // A view model that is not an AnalogViewModel gives null here instead of throwing.
            var vm = ViewModel as AnalogViewModel;
            var cts = new CancellationTokenSource();
            // Progress runs from 0 to 20 on setup 1. The dialog shares the token source with
            // ReadData so it can cancel the read.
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
            var vm = ViewModel as AnalogViewModel;
            var cts = new CancellationTokenSource();
            // Write uses its own token source, so cancelling it leaves other dialogs unaffected.
            // Its range is 0 to 20, like Read.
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
