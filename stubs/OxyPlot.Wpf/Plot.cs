// Stand-in for the OxyPlot.Wpf XAML plot elements (Plot, its axes and series), which no served
// registry has. It keeps a real OxyPlot.Core PlotModel in step with the elements declared in XAML
// or added from code; it draws nothing (a renderer is a host part this build cannot run).
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    /// <summary>Control that owns a plot model.</summary>
    public abstract class PlotBase : Control
    {
        public PlotModel ActualModel { get; } = new PlotModel();

        /// <summary>Copies the element settings into the model and asks the model to refresh.</summary>
        public void InvalidatePlot(bool updateData = true)
        {
            Synchronize();
            ((IPlotModel)ActualModel).Update(updateData);
        }

        protected abstract void Synchronize();
    }

    /// <summary>Plot whose axes and series are declared as child elements.</summary>
    [ContentProperty("Series")]
    public class Plot : PlotBase
    {
        public ObservableCollection<Axis> Axes { get; } = new ObservableCollection<Axis>();
        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();

        public Plot()
        {
            Axes.CollectionChanged += (s, e) => Rebuild();
            Series.CollectionChanged += (s, e) =>
            {
                // Series become logical children, so their bindings see the plot's DataContext.
                foreach (FrameworkElement series in (IEnumerable)e.NewItems ?? new object[0])
                    AddLogicalChild(series);
                Rebuild();
            };
        }

        /// <summary>Any change of this number asks the plot to refresh from its series.</summary>
        public static readonly DependencyProperty InvalidateFlagProperty = DependencyProperty.Register(
            nameof(InvalidateFlag), typeof(int), typeof(Plot), new PropertyMetadata(0, (d, e) => ((Plot)d).InvalidatePlot()));
        public int InvalidateFlag
        {
            get => (int)GetValue(InvalidateFlagProperty);
            set => SetValue(InvalidateFlagProperty, value);
        }

        private void Rebuild()
        {
            ActualModel.Axes.Clear();
            foreach (var axis in Axes)
                ActualModel.Axes.Add(axis.Model);
            ActualModel.Series.Clear();
            foreach (var series in Series)
                ActualModel.Series.Add(series.Model);
            Synchronize();
        }

        protected override void Synchronize()
        {
            foreach (var series in Series)
                series.Synchronize();
        }
    }

    /// <summary>Axis element; its settings go straight to the model axis.</summary>
    public abstract class Axis : FrameworkElement
    {
        public OxyPlot.Axes.Axis Model { get; }

        protected Axis(OxyPlot.Axes.Axis model)
        {
            Model = model;
        }

        public bool IsZoomEnabled
        {
            get => Model.IsZoomEnabled;
            set => Model.IsZoomEnabled = value;
        }

        public double Minimum
        {
            get => Model.Minimum;
            set => Model.Minimum = value;
        }

        public double Maximum
        {
            get => Model.Maximum;
            set => Model.Maximum = value;
        }
    }

    public class LinearAxis : Axis
    {
        public LinearAxis() : base(new OxyPlot.Axes.LinearAxis { Position = OxyPlot.Axes.AxisPosition.Left }) { }
    }

    public class DateTimeAxis : Axis
    {
        public DateTimeAxis() : base(new OxyPlot.Axes.DateTimeAxis { Position = OxyPlot.Axes.AxisPosition.Bottom }) { }
    }

    /// <summary>Series element: title, colour, visibility and the points it reads.</summary>
    public abstract class Series : FrameworkElement
    {
        public OxyPlot.Series.DataPointSeries Model { get; }

        protected Series(OxyPlot.Series.DataPointSeries model)
        {
            Model = model;
        }

        public string Title { get; set; }
        public Color Color { get; set; }
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(Series));
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        internal virtual void Synchronize()
        {
            Model.Title = Title;
            Model.IsVisible = IsEnabled;
            Model.ItemsSource = ItemsSource;
        }

        protected static OxyColor ToOxy(Color c) => OxyColor.FromArgb(c.A, c.R, c.G, c.B);
    }

    public class LineSeries : Series
    {
        public LineSeries() : base(new OxyPlot.Series.LineSeries()) { }

        public MarkerType MarkerType { get; set; }
        public Color MarkerFill { get; set; }
        public Color MarkerStroke { get; set; }
        public double MarkerStrokeThickness { get; set; }

        internal override void Synchronize()
        {
            base.Synchronize();
            var line = (OxyPlot.Series.LineSeries)Model;
            line.Color = ToOxy(Color);
            line.MarkerType = MarkerType;
            line.MarkerFill = ToOxy(MarkerFill);
            line.MarkerStroke = ToOxy(MarkerStroke);
            line.MarkerStrokeThickness = MarkerStrokeThickness;
        }
    }
}
