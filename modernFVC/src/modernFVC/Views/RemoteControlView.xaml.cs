/*
 * Code-behind for the remote control screen. It binds a RemoteControlViewModel and, once loaded,
 * blocks behind a modal progress dialog until the view model reports its first data. User input
 * reaches the view model through three handlers: one for radio buttons, one for text boxes and one
 * for slider mouse-up. Typed text is filtered to digits only.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using modernFVC.Common;
using modernFVC.ViewModels;

namespace modernFVC.Views
{
    /// <summary>
    /// Логика взаимодействия для RemoteControlView.xaml
    /// </summary>
    public partial class RemoteControlView : BaseView
    {
        public RemoteControlView(RemoteControlViewModel vm)
        {
            InitializeComponent();
            Title = "Удаленное управление";
            this.DataContext = vm;
            ViewModel = vm;
            slider.Focus();
        }

        protected override void BaseView_OnLoaded(object sender, EventArgs e)
        {
            base.BaseView_OnLoaded(sender, e);
            var cancelToken = new CancellationTokenSource();
            new ProgressWindow("Получение данных", 0, 7,
                    async window =>
                    {
                        // Polls FirstDataLoaded once a second and moves the bar one step per poll.
                        // The loop ends only when that flag turns true.
                        while (!((ViewModel as RemoteControlViewModel)!.FirstDataLoaded))
                        {
                            window.Value++;
                            await Task.Delay(1000);
                        }
                    }, cancelToken)
                { Owner = Window.GetWindow(this) }
                .ShowDialog(App.GetLastWindow());
        }

        private void NumberValidation(object sender, TextCompositionEventArgs e)
        {
            // Matches any run of non-digits, so input such as "a" or "-" is marked handled and
            // dropped, while "7" passes through.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void RadioButtons_OnClick(object sender, RoutedEventArgs e)
        {
            (ViewModel as RemoteControlViewModel)!.RadioButonsClicked();
        }

        private void TextBox_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            (ViewModel as RemoteControlViewModel)!.TextBoxesChanged();
        }

        private void Slider_OnValueChanged(object sender,
            RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// The view model hears of slider moves here, on mouse-up, so a drag yields one update on
        /// release.
        /// </summary>
        private void MouseUpClick(object sender, MouseButtonEventArgs e)
        {
            (ViewModel as RemoteControlViewModel)!.SliderValueChanged();
        }

    }
}
