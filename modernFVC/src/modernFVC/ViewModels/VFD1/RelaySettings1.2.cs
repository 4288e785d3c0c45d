/*
 * Holds two frequencies, two setup values and plot points. The weaving attribute makes property
 * setters raise PropertyChanged, while edits inside Points are reported through the collection's
 * own CollectionChanged event.
 */
using OxyPlot;
using OxyPlot.Annotations;
using PropertyChanged;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace modernFVC.ViewModels.VFD1
{
    [AddINotifyPropertyChangedInterface]
    public class RelaySettings1 : INotifyPropertyChanged
    {
        public double Frequency1 { get; set; }

        public double Frequency2 { get; set; }

        public double Setup1 { get; set; }

        public double Setup2 { get; set; }

        public ObservableCollection<DataPoint> Points { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
