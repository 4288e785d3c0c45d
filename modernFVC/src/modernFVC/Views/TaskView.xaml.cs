/*
 * Code-behind for a task view that takes its title from its TaskViewModel, initialises it and
 * reads data as soon as it loads. Before each read or write, the user picks a setup number in a
 * modal selector that starts from the view model's current number. The chosen number is then read
 * or written inside a progress dialog whose bar follows the view model's integer reports.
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
    /// Логика взаимодействия для TaskView.xaml
    /// </summary>
    public partial class TaskView : BaseView
    {
        public TaskView(TaskViewModel vm)
        {
            InitializeComponent();
            Title = vm.Title;
            ViewModel = vm;
            // Init runs before the view model becomes the DataContext, so bindings first see its
            // initialised state.
            vm.Init();
            this.DataContext = ViewModel;
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);
            var vm = ViewModel as TaskViewModel;

            SelectNumberWindow selector = new SelectNumberWindow(vm!.SetupNumber) { Owner = Window.GetWindow(this) };
            var result = selector.ShowDialog();
            // ShowDialog returns a nullable bool; a null or false result ends the read with
            // nothing done.
            if (result == null || !result.Value)
            {
                return;
            }

            var cancelToken = new CancellationTokenSource();
            new ProgressWindow("Чтение данных", 0, 20, async window =>
            {
                // The number comes from the selector, not from vm.SetupNumber, so the user's pick
                // drives the read.
                vm!.ReadData(selector.SelectedSetupNumber, new Progress<int>(
                    i =>
                    {
                        window.Value = i;
                    }), cancelToken.Token);
                await Task.Delay(100);
            }, cancelToken) { Owner = Window.GetWindow(this) }
                .ShowDialog(App.GetLastWindow());

        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);
            var vm = ViewModel as TaskViewModel;

            SelectNumberWindow selector = new SelectNumberWindow(vm!.SetupNumber) { Owner = Window.GetWindow(this) };
            var result = selector.ShowDialog(App.GetLastWindow());
            if (result == null || !result.Value)
            {
                return;
            }

            var cancelToken = new CancellationTokenSource();
            new ProgressWindow("Запись данных", 0, 20, async window =>
            {
                vm!.WriteData(selector.SelectedSetupNumber, new Progress<int>(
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
