using Configurator;
using modernFVC.Common;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace modernFVC.Views.VFD1
{
    /// <summary>
    /// Работа с интерфейсом удалённого управления преобразователем.
    /// </summary>
    public partial class RemoteControlView : BaseView
    {
        /// <summary>
        /// The view model is created here, so each view instance polls its own device.
        /// </summary>
        public RemoteControlView(Device dev)
        {
            InitializeComponent();

            Title = "Удаленное управление";

            RemoteControlViewModel vm = new RemoteControlViewModel(dev);
            this.DataContext = vm;
            // Set alongside DataContext because the handlers below cast ViewModel, not
            // DataContext.
            ViewModel = vm;

            // Focus starts on the slider so keyboard input goes to it first.
            slider.Focus();
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);

            // The token goes to the progress window. Nothing in this view cancels it.
            CancellationTokenSource cts = new CancellationTokenSource();

            // ожидание первого прочтения данных
            new ProgressWindow("Получение данных", 0, 7, async (pw) =>
            {
                // Polls once per second with no upper bound, and the modal dialog stays open until
                // the view model reports its first read. The 0–7 range only sets the scale of the
                // progress bar.
                while (!(ViewModel as RemoteControlViewModel).FirstDataLoaded)
                {
                    pw.Value += 1;
                    await Task.Delay(1000);
                }
            }, cts)
            {
                // Owner and the ShowDialog argument tie the modal window to this view's window.
                Owner = Window.GetWindow(this)
            }.ShowDialog(App.GetLastWindow());
        }

        private void NumberValidation(object sender, TextCompositionEventArgs e)
        {
            // Приведение к TextBox
            var textBox = sender as TextBox;
            // Only TextBoxes are validated. Any other sender lets the input through.
            if (textBox == null) return;

            // Получаем текст, который будет в TextBox после ввода символа
            string newText = textBox.Text.Insert(textBox.SelectionStart, e.Text);

            // Проверяем, является ли новый текст допустимым
            e.Handled = !IsValidDoubleAndInRange(newText);
        }

        // Метод для проверки, является ли текст числом с точкой и в диапазоне 0-650
        private static bool IsValidDoubleAndInRange(string text)
        {
            // Empty text and a lone "." pass so the user can clear the box or begin with the
            // separator.
            if (string.IsNullOrWhiteSpace(text) || text == ".")
                return true; // Пустой текст и одна точка допустимы для начала ввода

            // Comma is accepted as the decimal separator and normalised. "12,5" is then parsed as
            // 12.5 by the invariant culture.
            text = text.Replace(',', '.');
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                // Both bounds are inclusive: 0 and 650 pass, 650.01 is rejected.
                if (number < 0 || number > 650)
                {
                    return false; // Число вне диапазона
                }

                // Проверка на максимум два знака после точки
                int decimalIndex = text.IndexOf('.');
                // Counts the characters after the first dot. "1.25" gives 4 − 1 − 1 = 2 and
                // passes, while "1.255" gives 3 and is rejected.
                if (decimalIndex != -1 && text.Length - decimalIndex - 1 > 2)
                {
                    return false; // Больше двух знаков после запятой
                }

                return true; // Корректное число в пределах диапазона
            }

            return false; // Не является числом или содержит некорректное значение
        }

        /// <summary>
        /// Both boxes are sent on every change of either one, so the view model always receives the
        /// pair together.
        /// </summary>
        private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
           (ViewModel as RemoteControlViewModel).TextBoxesChanged(tb1.Text, tb2.Text);
        }

       /// <summary>
       /// Fires on button release, so the slider value is pushed once per drag rather than on every
       /// intermediate value.
       /// </summary>
       private void MouseUpClick(object sender, MouseButtonEventArgs e)
        {
            (ViewModel as RemoteControlViewModel).SliderValueChanged();
        }
        
    }
}
