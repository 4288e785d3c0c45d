/*
 * Shows the AI/AO screen for an AnalogViewModel. Loading the view starts a read from Setup1. Reads
 * and writes each go through the view model inside a ProgressWindow that displays reported
 * progress. The window can cancel the call through a token source it shares with it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Configurator;
using modernFVC.Common;

namespace modernFVC.Views.m01.fvc3
{
    /// <summary>
    /// Логика взаимодействия для AnalogView.xaml
    /// </summary>
    public partial class AnalogView : BaseView
    {
        public AnalogView(ViewModels.m01.fvc3.AnalogViewModel vm)
        {
            Title = "AI/AO";
            ViewModel = vm;
            DataContext = vm;
            // DataContext is set before InitializeComponent, so bindings created from the XAML
            // find the view model immediately.
            InitializeComponent();
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            // The view reads as soon as it is loaded; the null arguments stand for a call not
            // raised by any control.
            ReadClick(null, null);
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            // A failed as cast leaves vm null, which surfaces only when the window runs the
            // lambda.
            var vm = ViewModel as ViewModels.m01.fvc3.AnalogViewModel;
            // The window receives this source too, letting it cancel ReadData through the token
            // passed below.
            var source = new System.Threading.CancellationTokenSource();

            new ProgressWindow(
                    "Чтение данных",
                    0, 20,
                    async window =>
                    {
                        vm.ReadData(SetupN.Setup1,
                            new Progress<int>(i =>
                            {
                                // Each progress value from the view model sets the window's Value.
                                window.Value = i;
                            }), source.Token);
                        // Awaiting adds at least 100 ms after ReadData returns before the work
                        // completes.
                        await System.Threading.Tasks.Task.Delay(100);
                    }, source)
            {
                Owner = Window.GetWindow(this)
            }.ShowDialog(App.GetLastWindow());
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            base.ReadClick(sender, e);

            var vm = ViewModel as ViewModels.m01.fvc3.AnalogViewModel;
            var source = new System.Threading.CancellationTokenSource();

            new ProgressWindow(
                    "Запись данных",
                    0, 20,
                    async window =>
                    {
                        // Same structure as the read, with WriteData targeting Setup1 and sharing
                        // the cancellation token.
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
