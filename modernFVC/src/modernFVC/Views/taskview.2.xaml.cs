/*
 * Hosts a TaskViewModel and runs its read and write operations behind two dialogs. Read also runs
 * on its own as soon as the view loads. Each operation first asks for a setup number in
 * SelectNumberWindow and stops if that dialog is not confirmed. It then opens a ProgressWindow
 * with range 0–20 that runs the view-model call, shows its progress reports in window.Value and
 * shares a CancellationTokenSource for cancelling.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using modernFVC.Common;
using modernFVC.ViewModels;
using Path = System.IO.Path;
using DataPoint = OxyPlot.DataPoint;
using opw = OxyPlot.Wpf;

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
            // Init runs before the view model is set as DataContext.
            vm.Init();
            DataContext = ViewModel;
        }
        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            // Loading the view starts a read, passing null sender and arguments.
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);
            var vm = ViewModel as TaskViewModel;
            var selector = new SelectNumberWindow(vm.SetupNumber) { Owner = Window.GetWindow(this) };
            var ok = selector.ShowDialog();
            // A null or false dialog result means the user cancelled, so nothing runs.
            if (ok == null || !ok.Value)
                return;

            var cts = new CancellationTokenSource();
            // Progress<int> routes each reported value to window.Value; cts is given both to the
            // window and to ReadData.
            new ProgressWindow(
                    "Чтение данных", 0, 20, async window =>
                    {
                        vm.ReadData(selector.SelectedSetupNumber, new Progress<int>(i => { window.Value = i; }), cts.Token);
                        await Task.Delay(100);
                    }
                    , cts)
                { Owner = Window.GetWindow(this) }
                .ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);
            var vm = ViewModel as TaskViewModel;
            var selector = new SelectNumberWindow(vm.SetupNumber) { Owner = Window.GetWindow(this) };
            var ok = selector.ShowDialog(App.GetLastWindow());
            if (ok == null || !ok.Value)
                return;

            var cts = new CancellationTokenSource();
            new ProgressWindow(
                    "Запись данных", 0, 20, async window =>
                    {
                        vm.WriteData(selector.SelectedSetupNumber, new Progress<int>(i => { window.Value = i; }),
                            cts.Token);
                        await Task.Delay(100);
                    }
                    , cts)
                { Owner = Window.GetWindow(this) }
                .ShowDialog(App.GetLastWindow());
        }
    }
}
