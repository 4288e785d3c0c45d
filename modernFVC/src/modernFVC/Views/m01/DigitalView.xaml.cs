/*
 * Code-behind for the DI/DO screen. It takes a DigitalViewModel, sets it as the data context
 * before InitializeComponent, and reads once on load. Read and Write open a ProgressWindow on
 * Setup1, and inside it the view model call is awaited. Read reports progress from 0 to 5 and
 * Write from 0 to 10. The UI event handlers have empty bodies.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels;
using modernFVC.ViewModels.m01;
using DigitalViewModel = modernFVC.ViewModels.m01.DigitalViewModel;
using System.Threading;

namespace modernFVC.Views.m01 {
    /// <summary>
    /// Дискретные входы и выходы
    /// </summary>
    public partial class DigitalView : BaseView  {
        public DigitalView(DigitalViewModel vm){
            Title = "DI/DO";
            ViewModel = vm;
            DataContext = ViewModel;

            InitializeComponent();
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            
            ReadClick(null, null);
        }

        protected override async void ReadClick(object sender, EventArgs e){
            // The hard cast throws InvalidCastException if ViewModel is some other type, unlike
            // the as-casts in the other views.
            var vm = (DigitalViewModel)ViewModel;
            base.ReadClick(sender, e);
            var setupNumber = SetupN.Setup1;
            var cts = new CancellationTokenSource();
            var progress = new ProgressWindow("Чтение данных", 0, 5, async window =>{
                var prog = new Progress<int>(i => window.Value = i);
                // Awaiting here makes the lambda's task finish only when ReadData finishes, so the
                // dialog's callback covers the whole read.
                await vm.ReadData(setupNumber, prog, cts.Token);
            }, cts) {
                Owner = Window.GetWindow(this)
            };
            progress.ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e){
            var vm = (DigitalViewModel)ViewModel;
            // Both base handlers run before the dialog opens, and the write dialog's range of 0 to
            // 10 is twice the read's.
            base.WriteClick(sender, e);
            base.ReadClick(sender, e);

            var setupNumber = SetupN.Setup1;
            var cts = new CancellationTokenSource();
            var progress = new ProgressWindow("Запись данных", 0, 10, async window =>{
                var prog = new Progress<int>(i => window.Value = i);
                // The write is awaited like the read, so cancelling through cts reaches WriteData
                // while it is still running.
                await vm.WriteData(setupNumber, prog, cts.Token);
            }, cts) {
                Owner = Window.GetWindow(this)
            };
            progress.ShowDialog(App.GetLastWindow());
        }

        #region UI
        /// <summary>
        /// These handlers do nothing, so selection changes, focus loss and key presses have no
        /// code-behind effect.
        /// </summary>
        private void SelectionChanged(object sender, RoutedEventArgs e)
        {
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e) {
        }
        #endregion UI

    }
}
