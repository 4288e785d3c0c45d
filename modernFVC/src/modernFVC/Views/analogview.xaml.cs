/*
 * Shows the AI/AO page and, on first load or when the shared read and write buttons fire, asks for
 * a setup number and then reads or writes analog data through AnalogViewModel behind a cancellable
 * progress window. BaseView links ReadClick and WriteClick to the main window buttons only while
 * this page is visible, and calls BaseView_OnLoaded once after a visible load. The chosen setup, a
 * Progress<int> that moves the window's bar and the window's cancellation token all go to the view
 * model call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using modernFVC.Common;
using modernFVC.ViewModels;

namespace modernFVC.Views
{
    /// <summary>
    /// Interaction logic for AnalogView.xaml
    /// </summary>
    public partial class AnalogView
    {
        public AnalogView(AnalogViewModel vm)
        {
            Title = "AI/AO";
            ViewModel = vm;

            DataContext = vm;
            InitializeComponent();
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            // Passing null for sender and args runs the same flow as the read button, so the page
            // is filled as soon as it is first shown.
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            var vm = ViewModel as AnalogViewModel;
            var selector = new SelectNumberWindow(vm.SetupNumber) {Owner = Window.GetWindow(this)};
            // If the selector closes with any result other than true, nothing is read and no
            // progress window opens.
            if (selector.ShowDialog(App.GetLastWindow()) != true) return;

            var source = new CancellationTokenSource();
            // The bar runs from 0 to 20; the Progress<int> handler copies each reported value into
            // window.Value.
            new ProgressWindow("Чтение данных", 0, 20, async window =>
            {
                vm.ReadData(selector.SelectedSetupNumber, new Progress<int>(i => { window.Value = i; }),
                    source.Token);
                await Task.Delay(100);
            }, source)
            {Owner = Window.GetWindow(this)}.ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            var vm = ViewModel as AnalogViewModel;
            var selector = new SelectNumberWindow(vm.SetupNumber) {Owner = Window.GetWindow(this)};
            if (selector.ShowDialog(App.GetLastWindow()) != true) return;

            var source = new CancellationTokenSource();
            new ProgressWindow("Запись данных", 0, 20,
                async window =>
                {
                    vm.WriteData(selector.SelectedSetupNumber, new Progress<int>(i => { window.Value = i; }),
                        source.Token);
                    await Task.Delay(100);
                }, source)
            {Owner = Window.GetWindow(this)}.ShowDialog(App.GetLastWindow());
        }
    }
}
