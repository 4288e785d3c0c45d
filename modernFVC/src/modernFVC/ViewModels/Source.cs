using System.ComponentModel;
using PropertyChanged;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// The Source is a 'helper' class for the Source ListBox in the MainWindow.
    /// It contains the title of the source and whether the source is selected.
    /// </summary>
    public class Source: INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChanged.Fody weaves a PropertyChanged raise into each setter here, so the bound
        /// ListBox updates.
        /// </summary>
        public string Title { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// The woven setters raise this event.
        /// </summary>
        [SuppressPropertyChangedWarnings]
        public event PropertyChangedEventHandler PropertyChanged;

        public Source()
        {

        }
    }
}
