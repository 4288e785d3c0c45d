/*
 * Holds a value of type T together with a list of rules, and reports validation results through
 * WPF binding interfaces. Callers add rules to Validations and set Value, then call Validate,
 * directly or through CommandValidate. Validate refills Errors, sets IsValid and puts the first
 * message in Error. Setting Value never validates by itself. The IDataErrorInfo indexer checks the
 * rules on its own at every query, independently of Errors and IsValid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors.Core;

namespace mcfvc.Models.Validation
{
    /// <summary>
    /// Проверяет значение Value на соответствие правилам Validations.
    /// IsValid показывает,прошла ли проверку Value по всем валидаторам из списка Validations.
    /// Error показывает первую ошибку при проверке на соответствия правилам Validations.
    /// Errors показывает все ошибки при проверке на соответствия правилам Validations.
    /// Для вызова проверки вызывается метод Validate().
    /// </summary>
    public class ValidatableObject<T> : INotifyPropertyChanged, IDataErrorInfo
    {

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Rules run in list order; the setter is private, so callers fill this same list through
        /// the getter.
        /// </summary>
        private List<IValidationRule<T>> _validations = new List<IValidationRule<T>>();
        public List<IValidationRule<T>> Validations
        {
            get => _validations;
            private set
            {
                if (Equals(_validations, value))
                    return;

                _validations = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Validate clears and refills this instance rather than replacing it, so views bound to it
        /// see the changes as collection notifications.
        /// </summary>
        private ObservableCollection<string> _errors=new ObservableCollection<string>();
        public ObservableCollection<string> Errors
        {
            get => _errors;
            set
            {
                if (Equals(_errors, value))
                    return;

                _errors = value;
                OnPropertyChanged();
            }
        }
        private T _value;
        public T Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value))
                    return;
                
                _value = value;
                OnPropertyChanged();
            }
        }
        private bool _isValid;
        /// <summary>
        /// В конструкторе ставим true, если при значении null не надо его проверять, а false, если надо.
        /// </summary>
        public ValidatableObject(bool DefaultValidate = true)
        {
            // Sets the result reported before the first Validate call; with false, a new object
            // reads as invalid until it is validated.
            IsValid = DefaultValidate;
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                if (_isValid == value)
                {
                    return;
                }
                _isValid = value;
                OnPropertyChanged();
            }
        }



        public ICommand CommandValidate
        {
            get
            {
                // Each read of this property creates a new command object that runs Validate.
                return new ActionCommand(() => 
                {
                    Validate();
                
                });
            }
        }
        private string _error;
        public string Error
        {
            get => _error;
            set
            {
                if (string.Equals(_error, value, StringComparison.Ordinal))
                    return;

                _error = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// columnName is ignored: every property gets the message of the first failing rule, or an
        /// empty string, which WPF treats as no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                foreach (IValidationRule<T> v in Validations)
                {
                    if (!v.Check(Value))
                    {
                        return v.ValidationMessage;
                    }
                }
                return string.Empty;
            }
        }

        public bool Validate()
        {
            Errors.Clear();
            // This is a lazy query: the rules run when it is enumerated below and run again for
            // FirstOrDefault. For example, "abcd" with a maximum-length rule of 3 yields one
            // message, which makes IsValid false.
            IEnumerable<string> errors = Validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage);
            foreach (var error in errors)
            {
                Errors.Add(error);
            }

            IsValid = !Errors.Any();
            // Null when all rules pass.
            Error = errors.FirstOrDefault();
            return IsValid;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
