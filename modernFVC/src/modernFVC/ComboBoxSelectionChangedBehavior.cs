/*
 * A ComboBox behavior that runs a bound command only when the user changes the selection, not when
 * code or bindings change it. Dropdown opening, mouse presses and the Up, Down, Enter and Space
 * keys mark the next selection change as user-made. OnSelectionChanged then runs the command if it
 * can execute with CommandParameter, and clears the mark.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace modernFVC
{
    public class ComboBoxSelectionChangedBehavior : Behavior<ComboBox>
    {

        public static readonly DependencyProperty SelectionChangedCommandProperty = DependencyProperty.Register(
            nameof(SelectionChangedCommand), typeof(ICommand), typeof(ComboBoxSelectionChangedBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(ComboBoxSelectionChangedBehavior), new PropertyMetadata(null));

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

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.DropDownOpened += OnDropDownOpened;
            this.AssociatedObject.PreviewMouseDown += OnPreviewMouseDown;
            this.AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            this.AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            // Unsubscribing every handler added in OnAttached stops the detached ComboBox from
            // keeping this behavior alive or calling it again.
            base.OnDetaching();
            this.AssociatedObject.DropDownOpened -= OnDropDownOpened;
            this.AssociatedObject.PreviewMouseDown -= OnPreviewMouseDown;
            this.AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            this.AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        /// <summary>
        /// True from a user gesture until the next selection change is handled. Selection changes
        /// that happen while it is false are ignored.
        /// </summary>
        private bool _isUserInitiated = false;

        private void OnDropDownOpened(object sender, EventArgs e)
        {
            _isUserInitiated = true;
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isUserInitiated = true;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only these keys count as user gestures. Other keys, such as Tab, do not mark a
            // selection change.
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Return || e.Key == Key.Space)
            {
                _isUserInitiated = true;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUserInitiated)
            {
                if (SelectionChangedCommand != null && SelectionChangedCommand.CanExecute(this.CommandParameter))
                {
                    SelectionChangedCommand.Execute(CommandParameter);
                }
                // Cleared even when the command is missing or cannot execute, so a later
                // programmatic change is not mistaken for a user change.
                _isUserInitiated = false;
            }
        }
    }
}
