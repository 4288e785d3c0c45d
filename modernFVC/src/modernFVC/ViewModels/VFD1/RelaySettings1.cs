/*
 * Holds two frequency and setup pairs and the plot point collection built from them, raising
 * PropertyChanged when any of them changes. DigitalViewModel.UpdatePoints clears Points and adds
 * one point per pair, with frequency on x and setup on y.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using OxyPlot;

namespace modernFVC.ViewModels.VFD1
{
    public class RelaySettings1 : INotifyPropertyChanged
    {
        #region Fields

        private double _frequency1;
        private double _frequency2;
        private double _setup1;
        private double _setup2;
        private ObservableCollection<DataPoint> _points;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Frequency1 and Setup1 form the first plotted point, and Frequency2 and Setup2 the
        /// second.
        /// </summary>
        public double Frequency1
        {
            get => _frequency1;
            set
            {
                // The plain == comparison on doubles never holds for NaN, so assigning NaN raises
                // a notification every time, even when the field already holds NaN.
                if (_frequency1 == value) return;
                _frequency1 = value;
                OnPropertyChanged();
            }
        }

        public double Frequency2
        {
            get => _frequency2;
            set
            {
                if (_frequency2 == value) return;
                _frequency2 = value;
                OnPropertyChanged();
            }
        }

        public double Setup1
        {
            get => _setup1;
            set
            {
                if (_setup1 == value) return;
                _setup1 = value;
                OnPropertyChanged();
            }
        }

        public double Setup2
        {
            get => _setup2;
            set
            {
                if (_setup2 == value) return;
                _setup2 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replacing the collection notifies through Points, whereas clearing it or adding items
        /// notifies only through the collection's own change events.
        /// </summary>
        public ObservableCollection<DataPoint> Points
        {
            get => _points;
            set
            {
                if (Equals(_points, value)) return;
                _points = value;
                OnPropertyChanged();
            }
        }

        #endregion Properties

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event

        #region Event Invocation

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Event Invocation
    }
}
