/*
 * Shows the DI/DO page and runs the digital read or write through DigitalViewModel for a setup
 * number picked in SelectNumberWindow, inside a cancellable progress window. Reading also runs
 * once when the page is first loaded while visible. BaseView attaches ReadClick and WriteClick to
 * the main window buttons only while the page is shown.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using modernFVC.Common;
using modernFVC.ViewModels;

namespace modernFVC.Views
{
    public partial class DigitalView
    {
        public DigitalView(DigitalViewModel vm)
        {
            Title = "DI/DO";
            ViewModel = vm;
            DataContext = ViewModel;

            InitializeComponent();
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            ReadClick(null, null);
        }

        protected override async void ReadClick(object sender, EventArgs e)
        {
            var vm = (DigitalViewModel) ViewModel;
            base.ReadClick(sender, e);
            
            var selector = new SelectNumberWindow(vm.SetupNumber) {Owner = Window.GetWindow(this)};
            // GetValueOrDefault turns a null dialog result into false, so closing the selector
            // without confirming skips the read.
            if (!selector.ShowDialog(App.GetLastWindow()).GetValueOrDefault()) return;
            var source = new CancellationTokenSource();

            new ProgressWindow("Чтение данных", 0, 5,
                async w =>
                {
                    var p = new Progress<int>(i => { w.Value = i; });
                    // The lambda awaits ReadData, so its task completes only after the read does;
                    // the bar range here is 0 to 5.
                    await vm.ReadData(selector.SelectedSetupNumber, p, source.Token);
                }, source) {Owner = Window.GetWindow(this)}.ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.WriteClick(sender, e);
            var vm = (DigitalViewModel) ViewModel;
            base.ReadClick(sender, e);

            var selector = new SelectNumberWindow(vm.SetupNumber) {Owner = Window.GetWindow(this)};
            if (!selector.ShowDialog(App.GetLastWindow()).GetValueOrDefault()) return;

            var source = new CancellationTokenSource();
            // Writing uses a 0 to 10 bar range; the Progress<int> handler copies each reported
            // step into the window's Value.
            new ProgressWindow("Запись данных", 0, 10,
                async w =>
                {
                    var p = new Progress<int>(i => { w.Value = i; });
                    await vm.WriteData(selector.SelectedSetupNumber, p, source.Token);
                }, source) {Owner = Window.GetWindow(this)}.ShowDialog(App.GetLastWindow());
        }
    }
}
