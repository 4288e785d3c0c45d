/*
 * Links a property value to a list of sources that the UI shows as mutually exclusive options.
 * Callers convert between the value and the list through ValueToSource and SourceToValue, passing
 * in the mapping functions. When one source is chosen, SelectedCommand clears the others. Source
 * raises change notifications only when a title or flag actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using modernFVC.Annotations;

namespace modernFVC.ViewModels
{
    public class XmlPropertySource<T> : XmlProperty<T>
    {
        private ObservableCollection<Source> _sources;

        public ObservableCollection<Source> Sources
        {
            get => _sources;
            set
            {
                if (Equals(_sources, value)) return;
                _sources = value;
                RaisePropertyChanged(nameof(Sources));
            }
        }

        public void ValueToSource(Func<T, ObservableCollection<Source>, ObservableCollection<Source>> serializer)
        {
            // The serializer receives the current Value and list. If it returns the same instance,
            // the Equals check in Sources skips the change notification.
            Sources = serializer(Value, Sources);
        }

        public void SourceToValue(Func<ObservableCollection<Source>, T> deserializer)
        {
            Value = deserializer(Sources);
        }

        public XmlPropertySource()
        {
            // The parameter must be a Source. Every entry with a different Title is deselected, so
            // any entry that shares the chosen title stays selected.
            SelectedCommand = new ActionCommand(
                (o) => { foreach (var s in Sources) if (s.Title != ((Source) o).Title) s.IsSelected = false; }
                , true);
        }

        private ICommand _selectedCommand;

        public ICommand SelectedCommand
        {
            get => _selectedCommand;
            set
            {
                if (Equals(_selectedCommand, value)) return;
                _selectedCommand = value;
                RaisePropertyChanged(nameof(SelectedCommand));
            }
        }
    }

    public class Source : INotifyPropertyChanged
    {
        private string _title;

        public string Title
        {
            get => _title;
            set
            {
                // The comparison is ordinal, so titles that differ only in case count as a change.
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
