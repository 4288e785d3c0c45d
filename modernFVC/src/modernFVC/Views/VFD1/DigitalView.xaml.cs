/*
 * Shows the DI/DO page and reads or writes setup 1 data through the digital view model while a
 * modal progress window is open. A read runs as soon as the view loads. Each action builds a new
 * cancellation source whose token goes to the view model and which is also given to the progress
 * window. Progress values reported by the view model are written to the window's Value.
 */
using System;
using System.Threading;
using System.Windows;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels.VFD1;

namespace modernFVC.Views.VFD1;

public partial class DigitalView : BaseView {
    public DigitalView(DigitalViewModel vm) {
        Title = "DI/DO";
        ViewModel = vm;
        DataContext = ViewModel;
        InitializeComponent();
    }

    protected override void BaseView_OnLoaded(object sender, System.EventArgs e) {
        base.BaseView_OnLoaded(sender, e);
        ReadClick(null, null);
    }

    protected override async void ReadClick(object sender, System.EventArgs e) {
        var vm = (DigitalViewModel)ViewModel;
        base.ReadClick(sender, e);
        var setupNumber = SetupN.Setup1;

        var cts = new CancellationTokenSource();
        new ProgressWindow("Чтение данных", 0, 5, async w => {
            var progress = new Progress<int>(i => w.Value = i);
            // Awaiting the read keeps the progress callback running until the view model finishes.
            await vm.ReadData(setupNumber, progress, cts.Token);
        }, cts) { Owner = Window.GetWindow(this) }.ShowDialog(App.GetLastWindow());
    }

    protected override void WriteClick(object sender, System.EventArgs e) {
        base.WriteClick(sender, e);
        var vm = (DigitalViewModel)ViewModel;

        base.ReadClick(sender, e);

        var setupNumber = SetupN.Setup1;

        var cts = new CancellationTokenSource();
        new ProgressWindow("Запись данных", 0, 10, async w => {
            var progress = new Progress<int>(i => w.Value = i);
            await vm.WriteData(setupNumber, progress, cts.Token);
        }, cts) { Owner = Window.GetWindow(this) }.ShowDialog(App.GetLastWindow());
    }
}
