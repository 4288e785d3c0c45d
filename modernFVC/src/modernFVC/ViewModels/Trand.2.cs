/*
 * Bindable trend line built on an XmlProperty: its color, an on/off flag, a code string, and the
 * points it plots. Each setter raises PropertyChanged only when the new value differs. Color and
 * Code are compared by value; DataPoints is compared by reference, so replacing the collection
 * notifies, but editing it goes through the collection's own change events.
 */
using OxyPlot;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using modernFVC.Models;

namespace modernFVC.ViewModels
{
    public class Trand<T> : XmlProperty<T>
    {
        private Color color;

        public Color Color
        {
            get => color;
            set
            {
                if (Color.Equals(color, value)) return;
                color = value;
                OnPropertyChanged(nameof(Color));
            }
        }

        private bool enable;

        public bool Enable
        {
            get => enable;
            set
            {
                if (enable == value) return;
                enable = value;
                OnPropertyChanged(nameof(Enable));
            }
        }

        /// <summary>
        /// Starts as an empty collection, so it is never null unless it is replaced with null.
        /// </summary>
        private ObservableCollection<DataPoint> dataPoints = new ObservableCollection<DataPoint>();

        public ObservableCollection<DataPoint> DataPoints
        {
            get => dataPoints;
            set
            {
                if (Equals(dataPoints, value)) return;
                dataPoints = value;
                OnPropertyChanged(nameof(DataPoints));
            }
        }

        private string code;

        public string Code
        {
            get => code;
            set
            {
                if (string.Equals(code, value, StringComparison.Ordinal)) return;
                code = value;
                OnPropertyChanged(nameof(Code));
            }
        }
    }
}
