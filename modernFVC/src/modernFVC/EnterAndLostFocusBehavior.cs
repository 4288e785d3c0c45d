/*
 * Runs EditCompleteCommand on a TextBox once per edit, either when Return is pressed or when the
 * box loses focus. KeyDown runs the command on Return, sets a flag and clears keyboard focus.
 * LostFocus runs it only when that flag is unset, and both LostFocus and GotKeyboardFocus reset
 * the flag. The handlers added in OnAttached must match those removed in OnDetaching.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace modernFVC
{
    public class EnterAndLostFocusBehavior : Behavior<TextBox>
    {

        /// <summary>
        /// No metadata is given, so both properties default to null; with a null command both paths
        /// do nothing.
        /// </summary>
        public static readonly DependencyProperty EditCompleteCommandProperty = DependencyProperty.Register(
            nameof(EditCompleteCommand), typeof(ICommand), typeof(EnterAndLostFocusBehavior));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(EnterAndLostFocusBehavior));

        public ICommand EditCompleteCommand
        {
            get => (ICommand)GetValue(EditCompleteCommandProperty);
            set => SetValue(EditCompleteCommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }


        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.KeyDown += OnKeyDown;
            this.AssociatedObject.LostFocus += OnLostFocus;
            this.AssociatedObject.GotKeyboardFocus += OnGotKeyboardFocus;
        }


        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.KeyDown -= OnKeyDown;
            this.AssociatedObject.LostFocus -= OnLostFocus;
            this.AssociatedObject.GotKeyboardFocus -= OnGotKeyboardFocus;
        }

        /// <summary>
        /// True from a Return until the next LostFocus or keyboard focus.
        /// </summary>
        private bool _isEnterPressed = false;

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Keyboard.ClearFocus after Enter keeps logical focus, so no LostFocus resets the flag;
            // a new edit starts when keyboard focus returns.
            _isEnterPressed = false;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Set before Execute, so a LostFocus raised while the command runs does not run it
                // again.
                _isEnterPressed = true;

                if (EditCompleteCommand != null && EditCompleteCommand.CanExecute(this.CommandParameter))
                {
                    EditCompleteCommand.Execute(CommandParameter);
                    
                }


                // Remove focus for Enter key as well
                Keyboard.ClearFocus();
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // CanExecute is asked each time; when it returns false nothing runs, but the flag is
            // still reset below.
            if (!this._isEnterPressed && EditCompleteCommand != null && EditCompleteCommand.CanExecute(this.CommandParameter))
            {
                EditCompleteCommand.Execute(CommandParameter);

            }
            _isEnterPressed = false;
        }
    }
}
