/*
 * Represents one plottable parameter: an XML-backed value that adds a line colour, an enabled
 * flag, a collection of chart points and a code string. Each setter raises PropertyChanged only
 * when the new value actually differs.
 */
using System.Collections.ObjectModel; 
using System.Windows.Media;
using modernFVC.Common;
using OxyPlot;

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
                if (Equals(color, value))
                {
                    return;
                }

                color = value;
                RaisePropertyChanged();
            }
        }

        private bool _enable;

        public bool Enable
        {
            get => _enable;
            set
            {
                if (_enable == value)
                {
                    return;
                }

                _enable = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts as an empty collection rather than null, so points can be added at once; chart
        /// series bind to this instance, and replacing it would leave those series on the old
        /// collection.
        /// </summary>
        private ObservableCollection<OxyPlot.DataPoint> dataPoints = new ObservableCollection<DataPoint>();
        public ObservableCollection<OxyPlot.DataPoint> DataPoints
        {
            get => dataPoints;
            set
            {
                if (Equals(dataPoints, value))
                {
                    return;
                }

                dataPoints = value;
                RaisePropertyChanged();
            }
        }

        private string code;

        public string Code
        {
            get => code;
            set
            {
                if (string.Equals(code, value, System.StringComparison.Ordinal)) return;
                code = value;
                RaisePropertyChanged();
            }
        }
    }
}
