/*
 * Runs a bound command when the selection of the attached ComboBox changes, but only after user
 * input on the control, so selections set from code or bindings do not trigger it. Opening the
 * drop-down, pressing a mouse button, or pressing Up, Down, Enter or Space sets a flag. The next
 * SelectionChanged then executes the command with CommandParameter if CanExecute allows it, and
 * clears the flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace modernFVC
{
    public class ComboBoxSelectionChangedBehavior : Behavior<ComboBox>
    {
        public static readonly DependencyProperty SelectionChangedCommandProperty =
            DependencyProperty.Register("SelectionChangedCommand", typeof(ICommand), typeof(ComboBoxSelectionChangedBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ComboBoxSelectionChangedBehavior), new PropertyMetadata(null));

        public ICommand SelectionChangedCommand
        {
            get => (ICommand)GetValue(SelectionChangedCommandProperty);
            set => SetValue(SelectionChangedCommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        // Флаг, который указывает, было ли действие пользователя инициировано через UI
        private bool _isUserInitiated;

        /// <summary>
        /// Subscribes to the input events that mark a change as user-made and to SelectionChanged;
        /// OnDetaching removes the same four handlers.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DropDownOpened += OnDropDownOpened;
            AssociatedObject.PreviewMouseDown += OnPreviewMouseDown;
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DropDownOpened -= OnDropDownOpened;
            AssociatedObject.PreviewMouseDown -= OnPreviewMouseDown;
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        private void OnDropDownOpened(object sender, System.EventArgs e)
        {
            _isUserInitiated = true;
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isUserInitiated = true;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Other keys, such as letters or Home and End, leave the flag unchanged.
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Return || e.Key == Key.Space)
            {
                _isUserInitiated = true;
            }
        }

        /// <summary>
        /// The flag is cleared whether or not the command ran, and only here, so input that changes
        /// nothing leaves it set for the next selection change.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Если действие было инициировано пользователем через UI
            if (_isUserInitiated)
            {
                if (SelectionChangedCommand != null && SelectionChangedCommand.CanExecute(CommandParameter))
                {
                    SelectionChangedCommand.Execute(CommandParameter);
                }

                // Сбрасываем флаг
                _isUserInitiated = false;
            }
        }
    }
}
