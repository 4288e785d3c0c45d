/*
 * Shows a device's PID settings page. The constructor builds a PidViewModel bound to the Plot
 * chart, the device and the UI thread, initializes it and makes it the data context. Loading the
 * view triggers an immediate read. Read and write each open a modal progress window, ranged 0 to
 * 20, that runs the view model's transfer for Setup1.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;
using modernFVC.ViewModels.m01;
using PidViewModel = modernFVC.ViewModels.m01.PidViewModel;

namespace modernFVC.Views.m01
{
    /// <summary>
    /// Логика взаимодействия для PidView.xaml
    /// </summary>
    public partial class PidView : BaseView
    {
        public PidView(Device dev, UiThread thread)
        {
            InitializeComponent();
            // Plot comes from the XAML, so InitializeComponent must run first.
            var vm = new PidViewModel(Plot, dev, thread);
            Title     = vm.Title;
            ViewModel = vm;
            // Init runs before DataContext is set, so bindings first see the initialized state.
            vm.Init();
            DataContext = ViewModel;
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            // Null sender and args are passed, so the overrides must not depend on them.
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);
            var vm = ViewModel as PidViewModel;
            var ct = new CancellationTokenSource();
            // The same token source goes to the window and the transfer, so the window can cancel
            // it; reported progress sets the window's Value.
            new ProgressWindow("Чтение данных", 0, 20, async window =>
            {
                vm.ReadData(SetupN.Setup1, new Progress<int>(i => window.Value = i), ct.Token);
                await Task.Delay(100);
            }, ct) { Owner = Window.GetWindow(this) }
            .ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);
            var vm = ViewModel as PidViewModel;
            var ct = new CancellationTokenSource();
            new ProgressWindow("Запись данных", 0, 20, async window =>
            {
                vm.WriteData(SetupN.Setup1, new Progress<int>(i => window.Value = i), ct.Token);
                // Adds a short pause after the call before the delegate completes.
                await Task.Delay(100);
            }, ct) { Owner = Window.GetWindow(this) }
            .ShowDialog(App.GetLastWindow());
        }
    }
}
