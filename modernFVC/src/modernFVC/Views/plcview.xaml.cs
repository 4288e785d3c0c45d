/*
 * Hosts the PLC screen: the constructor picks PlcViewModel3 or PlcViewModel by the device's
 * version3 flag and hands it the block list view. Read, write and reset each run the view model
 * inside a modal ProgressWindow with range 0 to 40, always on Setup1 and with no setup selection.
 * Reset first asks for confirmation, then calls Reset and reads the data back.
 */
using modernFVC.Common;
using modernFVC.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace modernFVC.Views
{
    /// <summary>
    /// логика взаимодействия для PlcView.xaml
    /// </summary>
    public partial class PlcView : BaseView
    {
        public PlcView(Configurator.Device dev)
        {
            InitializeComponent();
            Title = "ПЛК";

            // Besides the device, the view model gets blocksListView directly.
            ViewModel = dev.version3 ? new PlcViewModel3(dev, this.blocksListView) : new PlcViewModel(dev, this.blocksListView);
            ViewModel.Init();
            DataContext = ViewModel;
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            // Unlike the PID view, no setup is asked for: reads always use Setup1.
            var vm = ViewModel as PlcViewModel;
            var source = new System.Threading.CancellationTokenSource();
            var progressWindow = new ProgressWindow("Чтение данных", 0, 40, 
                async window => 
                { 
                    vm.ReadData(Configurator.SetupN.Setup1, new Progress<int>(i => window.Value = i), source.Token ); 
                    await Task.Delay(100);
                },
                source);
            progressWindow.Owner = System.Windows.Window.GetWindow(this);
            progressWindow.ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            var vm = ViewModel as PlcViewModel;
            // The source is shared by the progress window and WriteData, which also always targets
            // Setup1.
            var source = new System.Threading.CancellationTokenSource();
            var progressWindow = new ProgressWindow("Запись данных", 0, 40, 
                async window => 
                { 

                    vm.WriteData(Configurator.SetupN.Setup1, new Progress<int>(i => window.Value = i), source.Token ); 
                    await Task.Delay(100);
                },
                source);
            progressWindow.Owner = System.Windows.Window.GetWindow(this);
            progressWindow.ShowDialog(App.GetLastWindow());
        }

        /// <summary>
        /// A No answer does nothing. Yes calls Reset and then reads the data back in the same
        /// progress window, so the list shows the values as they are after the reset.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if(MessageWindow.Show("Сбросить все параметры ПЛК?", "Сброс ПЛК", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                var source = new System.Threading.CancellationTokenSource();
                var progressWindow = new ProgressWindow("Сброс ПЛК", 0, 40, 
                    async window => 
                    { 
                        // The view model is fetched inside the lambda, when the progress window
                        // runs it.
                        var vm = ViewModel as PlcViewModel;
                        vm.Reset();
                        vm.ReadData(Configurator.SetupN.Setup1, new Progress<int>(i => window.Value = i), source.Token ); 
                        await Task.Delay(100);
                    },
                    source);
                progressWindow.Owner = System.Windows.Window.GetWindow(this);
                progressWindow.ShowDialog(App.GetLastWindow());
            }
        } 
    }
}
