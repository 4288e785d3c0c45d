/*
 * Shows a TaskViewModel and moves its data from and to Setup1. The constructor binds the view
 * model, and loading the view starts a read at once. Reads and writes each run the view model call
 * inside a ProgressWindow. That window shows the reported progress and shares a cancellation
 * source with the call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Configurator;
using modernFVC.Common;

namespace modernFVC.Views.m01
{
    /// <summary>
    /// Логика взаимодействия для TaskView.xaml
    /// </summary>
    public partial class TaskView : BaseView
    {
        public TaskView(ViewModels.m01.TaskViewModel vm)
        {
            // The title is taken from the view model, and Init runs before DataContext is set, so
            // bindings first see an initialised view model.
            InitializeComponent();

            Title = vm.Title;
            ViewModel = vm;
            vm.Init();
            this.DataContext = ViewModel;
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            // Loading triggers an immediate read; sender and arguments are null because no control
            // raised it.
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            // The as cast yields null if ViewModel is another type, and the lambda would then
            // throw when the window runs it.
            var vm = ViewModel as ViewModels.m01.TaskViewModel;
            // One source goes to both the view model call and the window, so cancelling from the
            // window can reach the read.
            var source = new System.Threading.CancellationTokenSource();

            new ProgressWindow(
                    "Чтение данных",
                    0, 20,
                    async window =>
                    {
                        vm.ReadData(SetupN.Setup1,
                            new Progress<int>(i =>
                            {
                                // Each integer the view model reports is copied into the window's
                                // Value.
                                window.Value = i;
                            }), source.Token);
                        // This await keeps the work running at least 100 ms after ReadData
                        // returns.
                        await System.Threading.Tasks.Task.Delay(100);
                    }, source)
            {
                Owner = Window.GetWindow(this)
            }.ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            var vm = ViewModel as ViewModels.m01.TaskViewModel;
            var source = new System.Threading.CancellationTokenSource();

            new ProgressWindow(
                    "Запись данных",
                    0, 20,
                    async window =>
                    {
                        // Works like ReadClick but calls WriteData with the same target, progress
                        // and token wiring.
                        vm.WriteData(SetupN.Setup1,
                            new Progress<int>(i =>
                            {
                                window.Value = i;
                            }), source.Token);
                        await System.Threading.Tasks.Task.Delay(100);
                    }, source)
            {
                Owner = Window.GetWindow(this)
            }.ShowDialog(App.GetLastWindow());
        }
    }
}
