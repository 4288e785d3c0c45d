/*
 * Adds to XmlProperty a list of selectable sources, so a single value can be edited as a choice
 * among options. Callers supply the conversion functions, as TaskViewModel3's overrides do, and
 * SelectedCommand clears the other choices when one is picked.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using modernFVC.Models;

namespace modernFVC.ViewModels
{
    public class XmlPropertySource<T> : XmlProperty<T>
    {
        private ObservableCollection<Source> sources;
        private ICommand selectedCommand;

        public ObservableCollection<Source> Sources
        {
            get => sources;
            set
            {
                if (Equals(sources, value))
                    return;
                sources = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The converter receives the current Value and the existing collection. If it returns the
        /// same instance, Sources does not raise PropertyChanged.
        /// </summary>
        public void ValueToSource(Func<T, ObservableCollection<Source>, ObservableCollection<Source>> serializer)
        {
            Sources = serializer(Value, Sources);
        }

        public void SourceToValue(Func<ObservableCollection<Source>, T> deserializer)
        {
            Value = deserializer(Sources);
        }

        public XmlPropertySource()
        {
            // Matches by Title, so it clears every source whose title differs from the clicked
            // one. It never sets the clicked source's own flag.
            SelectedCommand = new ActionCommand(obj =>
            {
                foreach (var source in Sources)
                {
                    if (source.Title != ((Source)obj).Title)
                        source.IsSelected = false;
                }
            }, true);
        }

        public ICommand SelectedCommand
        {
            get => selectedCommand;
            set
            {
                if (Equals(selectedCommand, value))
                    return;
                selectedCommand = value;
                OnPropertyChanged();
            }
        }
    }
}
