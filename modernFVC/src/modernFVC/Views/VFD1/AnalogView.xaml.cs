/*
 * Shows the AI/AO page and reads or writes setup 1 data through the analog view model while a
 * modal progress window is open. Loading the view starts a read at once. Each action makes a new
 * cancellation source, given to the progress window and, as a token, to the view model, and
 * progress values go to the window's Value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels.VFD1;

namespace modernFVC.Views.VFD1;

public partial class AnalogView : BaseView {
    public AnalogView(AnalogViewModel vm) {
        Title = "AI/AO";

        // DataContext is set before InitializeComponent, so bindings resolve against the view
        // model while the markup loads.
        ViewModel = vm;
        DataContext = vm;
        InitializeComponent();
    }

    protected override void BaseView_OnLoaded(object sender, System.EventArgs e) {
        base.BaseView_OnLoaded(sender, e);
        // Null sender and args reuse the read button handler, so opening the page fetches current
        // values.
        ReadClick(null, null);
    }

    protected override void ReadClick(object sender, System.EventArgs e) {
        base.ReadClick(sender, e);
        var vm = ViewModel as AnalogViewModel;

        var cts = new CancellationTokenSource();
        new ProgressWindow("Чтение данных", 0, 20, async window => {
            vm.ReadData(SetupN.Setup1, new Progress<int>(i => {
                window.Value = i;
            }), cts.Token);
            await Task.Delay(100);
        }, cts) { Owner = Window.GetWindow(this) }.ShowDialog(App.GetLastWindow());
    }

    protected override void WriteClick(object sender, System.EventArgs e) {
        base.ReadClick(sender, e);
        var vm = ViewModel as AnalogViewModel;

        var cts = new CancellationTokenSource();
        new ProgressWindow("Запись данных", 0, 20, async window => {
            vm.WriteData(SetupN.Setup1, new Progress<int>(i => {
                window.Value = i;
            }), cts.Token);
            await Task.Delay(100);
        }, cts) { Owner = Window.GetWindow(this) }.ShowDialog(App.GetLastWindow());
    }
}
