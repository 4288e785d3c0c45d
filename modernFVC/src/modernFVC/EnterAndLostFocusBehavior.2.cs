/*
 * Runs a bound command once when editing in the attached TextBox ends, either by pressing Enter or
 * by losing focus. Enter executes the command, records that it did so and clears keyboard focus.
 * If LostFocus follows, the recorded flag makes it skip the command, so one edit runs it once. A
 * focus loss without Enter executes the command itself. Regaining keyboard focus and every
 * LostFocus both reset the flag for the next edit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace modernFVC
{
    public class EnterAndLostFocusBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty EditCompleteCommandProperty =
            DependencyProperty.Register("EditCompleteCommand", typeof(ICommand), typeof(EnterAndLostFocusBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EnterAndLostFocusBehavior), new PropertyMetadata(null));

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

        private bool _isEnterPressed;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += OnKeyDown;
            AssociatedObject.LostFocus += OnLostFocus;
            AssociatedObject.GotKeyboardFocus += OnGotKeyboardFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.KeyDown -= OnKeyDown;
            AssociatedObject.LostFocus -= OnLostFocus;
            AssociatedObject.GotKeyboardFocus -= OnGotKeyboardFocus;
        }

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A new edit starts when keyboard focus returns.
            _isEnterPressed = false;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _isEnterPressed = true;
                if (EditCompleteCommand != null && EditCompleteCommand.CanExecute(CommandParameter))
                {
                    EditCompleteCommand.Execute(CommandParameter);
                }
                // Moves keyboard focus off the box, so Enter ends the edit the same way leaving
                // the field would.
                Keyboard.ClearFocus();
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // CanExecute is checked with the same parameter on both paths, so a command that
            // refuses is skipped on Enter and on focus loss alike.
            if (!_isEnterPressed && EditCompleteCommand != null && EditCompleteCommand.CanExecute(CommandParameter))
            {
                EditCompleteCommand.Execute(CommandParameter);
            }
            // Reset after each loss, so a later focus loss without Enter runs the command again.
            _isEnterPressed = false;
        }
    }
}
