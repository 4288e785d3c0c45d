/*
 * Code-behind for a screen driven by a TaskViewModel that is handed in already built. The title
 * comes from the view model. Init is called before the view model becomes the data context.
 * Loading triggers a read. Read and Write open a ProgressWindow that runs ReadData or WriteData on
 * Setup1 and reports progress from 0 to 20.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;
using modernFVC.ViewModels.VFD1;
using TaskViewModel = modernFVC.ViewModels.VFD1.TaskViewModel;

namespace modernFVC.Views.VFD1
{
    public partial class TaskView
    {
        public TaskView(TaskViewModel vm)
        {
            InitializeComponent();
            Title = vm.Title;
            ViewModel = vm;
            // Init runs before DataContext is set, so the first binding pass sees the initialised
            // state.
            vm.Init();
            DataContext = ViewModel;
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            
            // This reuses the Read handler with null arguments, so the same dialog path serves
            // both the automatic and the manual read.
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);
            var vm = ViewModel as TaskViewModel;
            var cts = new CancellationTokenSource();
            // Progress runs from 0 to 20 on setup Setup1. The shared token source lets the dialog
            // cancel the read.
            var progress = new ProgressWindow("Чтение данных", 0, 20, async window => {
                vm.ReadData(SetupN.Setup1, new Progress<int>(i => window.Value = i), cts.Token);

                await Task.Delay(100);
            }, cts) {
                Owner = Window.GetWindow(this)
            };
            progress.ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e) {
            base.ReadClick(sender, e);
            var vm = ViewModel as TaskViewModel;
            var cts = new CancellationTokenSource();
            // Write follows Read step for step, with its own token source and the same 0–20 range.
            var progress = new ProgressWindow("Запись данных", 0, 20,  async window => {
                vm.WriteData(SetupN.Setup1, new Progress<int>(i => window.Value = i), cts.Token);
                await Task.Delay(100);
            },cts) {
                Owner = Window.GetWindow(this)
            };
            progress.ShowDialog(App.GetLastWindow());
        }
    }
}
