/*
 * Holds the two points of the pulse-input curve as frequency/setup pairs, plus the Points
 * collection the plot draws from. DigitalViewModel fills the four numbers from registers in
 * hundredths and rebuilds Points as (Frequency1, Setup1) followed by (Frequency2, Setup2). Each
 * setter raises PropertyChanged only when the value changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using OxyPlot;

namespace modernFVC.ViewModels.m01
{
    public class RelaySettings1 : INotifyPropertyChanged
    {
        private double frequency1;
        private double frequency2;
        private double setup1;
        private double setup2;

        private ObservableCollection<DataPoint> points;
        public event PropertyChangedEventHandler PropertyChanged;

        public double Frequency1
        {
            get => frequency1;
            set
            {
                // This is an exact double comparison. NaN never equals itself, so assigning NaN
                // always raises the event, and 0.1 + 0.2 counts as different from 0.3.
                if (frequency1 == value) return;
                frequency1 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Frequency1)));
            }
        }

        public double Frequency2
        {
            get => frequency2;
            set
            {
                if (frequency2 == value) return;
                frequency2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Frequency2)));
            }
        }

        public double Setup1
        {
            get => setup1;
            set
            {
                if (setup1 == value) return;
                setup1 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Setup1)));
            }
        }

        public double Setup2
        {
            get => setup2;
            set
            {
                if (setup2 == value) return;
                setup2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Setup2)));
            }
        }

        public ObservableCollection<DataPoint> Points
        {
            get => points;
            set
            {
                // Reference comparison. Clear and Add on the same collection raise the
                // collection's own events, not this one.
                if (Equals(points, value)) return;
                points = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Points)));
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
