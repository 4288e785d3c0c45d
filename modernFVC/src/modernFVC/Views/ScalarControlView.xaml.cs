/*
 * Code-behind for the U/f screen. It builds a ScalarControlViewModel from the device
 * configuration, with a UiThread wrapper around this window's dispatcher, and reads data as soon
 * as the view loads. Reads and writes both run inside a modal progress dialog whose bar follows
 * the integer progress the view model reports.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;

namespace modernFVC.Views
{
    /// <summary>
    /// Логика взаимодействия для ScalarControlView.xaml
    /// </summary>
    public partial class ScalarControlView : BaseView
    {
        public ScalarControlView(Device cfg)
        {
            Title = "U/f";
            InitializeComponent();
            ViewModel = new ScalarControlViewModel(cfg, new UiThread(this.Dispatcher));
            this.DataContext = ViewModel;
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            // Loading reuses the read button's path, so opening the view starts a read with no
            // sender or event arguments.
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);
            var vm = ViewModel as ScalarControlViewModel;
            var cancelToken = new CancellationTokenSource();
            // This view always reads setup SetupN.Setup1. The progress range is 0–20, and
            // ReadData's integer reports set the window value directly.
            new ProgressWindow("Чтение данных", 0, 20, async window =>
            {
                // The token comes from the same source that is passed to the dialog, so ReadData
                // and the dialog share one cancellation source.
                vm!.ReadData(SetupN.Setup1, new Progress<int>(
                    i =>
                    {
                        window.Value = i;
                    }), cancelToken.Token);
                await Task.Delay(100);
            }, cancelToken) { Owner = Window.GetWindow(this)}
                .ShowDialog(App.GetLastWindow());

        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);
            var vm = ViewModel as ScalarControlViewModel;
            var cancelToken = new CancellationTokenSource();
            new ProgressWindow("Запись данных", 0, 20, async window =>
            {
                // Writes target the same Setup1 set as reads, with progress reported to the bar
                // the same way.
                vm!.WriteData(SetupN.Setup1, new Progress<int>(
                    i =>
                    {
                        window.Value = i;
                    }), cancelToken.Token);
                await Task.Delay(100);
            }, cancelToken) { Owner = Window.GetWindow(this) }
                .ShowDialog(App.GetLastWindow());
        }

    }
}
