/*
 * Stores two integer frequencies, two double setup values and OxyPlot points, implementing
 * INotifyPropertyChanged via the partial class's event.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using FVC;
using OxyPlot;
using PropertyChanged;

namespace modernFVC.ViewModels
{
    public partial class RelaySettings : INotifyPropertyChanged
    {
        public int Frequency1 { get; set; } = 0;
        public int Frequency2 { get; set; } = 0;

        public double Setup1 { get; set; } = 0;

        public double Setup2 { get; set; } = 0;

        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public ObservableCollection<DataPoint> Points { get; set; }
    }
}
