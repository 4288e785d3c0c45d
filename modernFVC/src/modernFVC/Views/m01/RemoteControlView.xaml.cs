/*
 * Runs a remote-control screen for one device. The constructor creates a RemoteControlViewModel
 * and uses it as both DataContext and ViewModel. On load, a modal progress window blocks input
 * until the view model reports its first data. Typed characters are filtered to numbers from 0 to
 * 650 with at most two decimals. Text edits, slider mouse-up and the error button each hand their
 * values or codes to the view model or an error window.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Configurator;
using modernFVC.Views.VFD1;
using modernFVC.Common;

namespace modernFVC.Views.m01
{
    public partial class RemoteControlView : BaseView
    {
        private readonly Device dev;

        public RemoteControlView(Device dev)
        {
            this.dev = dev;
            InitializeComponent();
            Title = "Удаленное управление";
            var modelView = new RemoteControlViewModel(dev);
            DataContext = modelView;
            ViewModel = modelView;
            // With no start signal sources, the source selector is hidden rather than shown empty.
            if (modelView.StartSignalSources.Count == 0)
            {
                StartSourceMode.Visibility = Visibility.Collapsed;
            }

            slider.Focus();
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            var cts = new CancellationTokenSource();
            // The loop has no upper bound of its own and advances the bar once per second until
            // FirstDataLoaded becomes true.
            var progressWindow = new ProgressWindow("Получение данных", 0, 7, async window =>
            {
                while (!(ViewModel as RemoteControlViewModel).FirstDataLoaded)
                {
                    window.Value += 1;
                    await Task.Delay(1000);
                }


            }, cts)
            {Owner = Window.GetWindow(this)};
            progressWindow.ShowDialog(App.GetLastWindow());
        }


        private void NumberValidation(object sender, TextCompositionEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox tb))
            {
                return;
            }

            // The check runs on the text as it would look after the keystroke, with the typed
            // characters inserted at the caret. For example, typing "4" after "12.3" gives
            // "12.34", which is accepted.
            var text = tb.Text.Insert(tb.SelectionStart, e.Text);
            e.Handled = !IsValidDoubleAndInRange(text);
        }

        private static bool IsValidDoubleAndInRange(string text)
        {
            // Empty text and a lone "." pass so the user can clear the box or begin a decimal
            // number.
            if (string.IsNullOrWhiteSpace(text))
                return true;

            if (text == ".")
                return true;

            // The invariant culture only reads a dot, so "1,5" must become "1.5" to parse.
            text = text.Replace(',', '.'); // Заменяем запятую на точку

            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                // Проверяем диапазон
                if (!(value >= 0 && value <= 650))
                    return false;

                // Проверяем количество знаков после точки
                var dotIndex = text.IndexOf('.');
                // "12.345" has three digits after the dot and is rejected. "650.01" has already
                // failed the range check.
                if (dotIndex != -1 && (text.Length - dotIndex - 1) > 2)
                    return false;

                return true;
            }

            return false;
        }

        private void TextBox_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            (ViewModel as RemoteControlViewModel).TextBoxesChanged(tb1.Text, tb2.Text);
        }

        /// <summary>
        /// The slider value is sent only when the mouse button is released, not on every movement.
        /// </summary>
        private void MouseUpClick(object sender, MouseButtonEventArgs e)
        {
            (ViewModel as RemoteControlViewModel).SliderValueChanged();
        }

        /// <summary>
        /// Shows the drive's fault from the M01 error list; a code missing there gets the general
        /// message of the view model.
        /// </summary>
        private void ErrorClick(object sender, RoutedEventArgs e)
        {
            var vm = (RemoteControlViewModel)ViewModel;
            var message = ErrorMessages.Load(dev.DeviceType).FirstOrDefault(m => m.Id == vm.XmlErrorValue.Value);
            if (message == null)
                vm.ShowErrorInfo.Execute(null);
            else
                new ErrorWindow(message) { Owner = Window.GetWindow(this) }.ShowDialog(App.GetLastWindow());
        }
    }
}
