/*
 * Defines the two kinds of row the settings window lists and the selector that picks a template
 * for each. Setting holds one string value with validation rules from its base class, a category
 * in Type, an optional list of choices, an enabled flag, and a callback that Save calls with the
 * current value. ArraySetting holds an array of flags that is always valid and hands them to its
 * callback on Save. SettingsDataSelector matches a row's concrete class to a template resource by
 * key.
 */
using mcfvc.Models.Validation;
using System;
using System.Windows.Controls;
using System.Windows;

namespace modernFVC.Views
{
    public class Setting : ValidatableObject<string>, ISetting
    {
        public string Name
        {
            get => name;
            set
            {
                // Ordinal comparison, so a change in case counts as a change and raises
                // PropertyChanged.
                if (string.Equals(name, value, StringComparison.Ordinal))
                {
                    return;
                }

                name = value;
                OnPropertyChanged();
            }
        }
        public string Type
        {
            get => type;
            set
            {
                if (string.Equals(type, value, StringComparison.Ordinal))
                {
                    return;
                }

                type = value;
                OnPropertyChanged();
            }
        }
        public string[] ItemValues
        {
            get => itemValues;
            set
            {
                // Arrays are compared by reference, so a new array with the same items still
                // raises PropertyChanged.
                if (Equals(itemValues, value))

                {
                    return;
                }

                itemValues = value;
                OnPropertyChanged();
            }
        }
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }

                isEnabled = value;
                OnPropertyChanged();
            }
        }
        public Action<string> SaveAction
        {
            get => saveAction;
            set
            {
                if (Equals(saveAction, value))
                {
                    return;
                }

                saveAction = value;
                OnPropertyChanged();
            }
        }

        private Action<string> saveAction;
        private string name, type;
        private string[] itemValues;
        private bool isEnabled = true;

        public Setting(String name, String type, String value, Action<String> saveAction, String[] ItemValues = null)
            : base(true)
        {
            this.Name = name;
            this.Type = type;
            this.Value = value;
            this.ItemValues = ItemValues;

            this.SaveAction = saveAction;
        }

        public void Save()
        {
            // Writes the current Value, edited or not, through the callback. With no callback,
            // Save does nothing.
            SaveAction?.Invoke(Value);
        }

        /// <summary>
        /// Explicit interface member that forwards to the base class Validate, so ISetting callers
        /// get the base rules' result.
        /// </summary>
        bool ISetting.Validate()
        {
            return this.Validate();
        }
    }

    public class ArraySetting : ISetting
    {
        public bool[] States { get; set; }
        public String Name { get; set; }
        public String Type { get; set; }
        public bool IsValid { get; set; } = true;
        public bool IsEnabled { get; set; } = true;

        private readonly Action<bool[]> _saveAction;

        public ArraySetting(string name, string type, bool[] states, Action<bool[]> saveAction)
        {
            Name = name;
            Type = type;
            _saveAction = saveAction;
            States = states;
        }

        public void Save()
        {
            _saveAction?.Invoke(States);
        }

        public bool Validate()
        {
            // No rules apply to the flags, so this row never blocks OK.
            return true;
        }
    }

    public class SettingsDataSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Returns null when the container is not a FrameworkElement, the item is null, or the
            // item is neither row type. FindResource throws if the key cannot be found from the
            // container.
            FrameworkElement frameworkElement = container as FrameworkElement;

            if (frameworkElement != null && item != null)
            {
                if (item is ISetting setting)
                {
                    switch (setting)
                    {
                        case Setting _:
                            return frameworkElement.FindResource("SettingDataTemplate") as DataTemplate;
                        case ArraySetting _:
                            return frameworkElement.FindResource("ArraySettingDataTemplate") as DataTemplate;
                    }
                }
            }
            return null;
        }
    }
}
