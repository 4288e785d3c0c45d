/*
 * Hosts the PID page by building its view model from the markup's Plot element, the device and the
 * UI thread, then reading setup 1 data on load. Reads and writes run inside a modal progress
 * window owned by the window that contains this view, and each shares one cancellation source with
 * that window.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;
using modernFVC.ViewModels.VFD1;
using PidViewModel = modernFVC.ViewModels.VFD1.PidViewModel;

namespace modernFVC.Views.VFD1;

public partial class PidView {
    public PidView(Device dev, UiThread thread) {
        InitializeComponent();
        // Built after InitializeComponent so the Plot element from the markup already exists when
        // it is handed to the view model.
        var vm = new PidViewModel(Plot, dev, thread);
        Title = vm.Title;
        ViewModel = vm;
        // Init runs before DataContext is set, so bindings first see the initialized state.
        vm.Init();
        DataContext = ViewModel;
    }

    protected override void BaseView_OnLoaded(object sender, System.EventArgs e) {
        base.BaseView_OnLoaded(sender, e);
        ReadClick(null, null);
    }

    protected override void ReadClick(object sender, System.EventArgs e) {
        base.ReadClick(sender, e);
        var vm = ViewModel as PidViewModel;
        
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
        var vm = ViewModel as PidViewModel;
        
        var cts = new CancellationTokenSource();
        new ProgressWindow("Запись данных", 0, 20, async window => {
            vm.WriteData(SetupN.Setup1, new Progress<int>(i => {
                window.Value = i;
            }), cts.Token);
            await Task.Delay(100);
        }, cts) { Owner = Window.GetWindow(this) }.ShowDialog(App.GetLastWindow());
    }
}
