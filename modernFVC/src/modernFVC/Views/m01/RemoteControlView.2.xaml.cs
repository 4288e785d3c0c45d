/*
 * Controls a device remotely through a RemoteControlViewModel, which serves as both DataContext
 * and the base view's ViewModel; text box and slider events are forwarded to it. On load, a modal
 * progress window is shown until the view model reports its first data. Typed input is filtered so
 * the text as it would become must be a number from 0 to 650 with at most two decimals.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Configurator;
using modernFVC.Common;

namespace modernFVC.Views.m01
{
    /// <summary>
    /// Логика взаимодействия для RemoteControlView.xaml
    /// </summary>
    public partial class RemoteControlView : BaseView
    {
        public RemoteControlView(Device dev)
        {
            this.InitializeComponent();
            Title = "Удаленное управление";
            RemoteControlViewModel viewModel = new RemoteControlViewModel(dev);
            DataContext = viewModel;
            ViewModel = viewModel;
            slider.Focus();
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            var token = new CancellationTokenSource();
            ProgressWindow loadingwnd = new ProgressWindow("Получение данных", 0, 7, async w =>
            {
                // Polls once a second and adds one to the progress value on each pass. The loop
                // ends only when FirstDataLoaded becomes true, so the value can pass the range
                // maximum of 7.
                while (!(ViewModel as RemoteControlViewModel).FirstDataLoaded)
                {
                    w.Value++;
                    await Task.Delay(1000);
                }
            }, token)
            {
                Owner = Window.GetWindow(this)
            };
            loadingwnd.ShowDialog(App.GetLastWindow());
        }

        private void NumberValidation(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            // Checks the text as it would read after the keystroke, with the typed characters
            // inserted at the caret. Setting Handled to true stops the character from reaching the
            // box.
            var fullText = textBox.Text.Insert(textBox.SelectionStart, e.Text);

            e.Handled = !IsValidDoubleAndInRange(fullText);
        }

        /// <summary>
        /// Empty text and a lone dot are accepted so the user can clear the box or begin a
        /// fraction, and a comma counts as a dot. Examples: "650.5" fails the range, "12,345" fails
        /// for three decimals, and "12.34" passes.
        /// </summary>
        private static bool IsValidDoubleAndInRange(string text)
        {
            // Разрешаем ввод пустоты и временных состояний
            if (string.IsNullOrWhiteSpace(text) || text == ".")
                return true;

            // Заменяем запятую на точку для удобства парсинга
            text = text.Replace(',', '.');

            // Пробуем распарсить
            if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double result))
            {
                // Проверяем диапазон 0–650
                if (!(result >= 0 && result <= 650))
                    return false;

                // Проверяем количество знаков после точки не больше 2
                int dotIndex = text.IndexOf('.');
                // Counts the characters after the dot: for "1.25" that is 4 - 1 - 1 = 2, which is
                // allowed.
                if (dotIndex != -1 && (text.Length - dotIndex - 1) > 2)
                    return false;

                return true;
            }

            // Если не число или выход за пределы
            return false;
        }

        /// <summary>
        /// Either box changing sends the current text of both boxes, so the view model always gets
        /// the pair together.
        /// </summary>
        private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            (ViewModel as RemoteControlViewModel).TextBoxesChanged(tb1.Text, tb2.Text);
        }

        /// <summary>
        /// Only notifies the view model and passes no slider value with the call.
        /// </summary>
        private void MouseUpClick(object sender, MouseButtonEventArgs e)
        {
            (ViewModel as RemoteControlViewModel).SliderValueChanged();
        }

    }
}
