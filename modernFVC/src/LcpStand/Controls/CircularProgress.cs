/*
 * Draws a progress ring as a clockwise arc that starts at the top centre, with its length set by
 * the Value dependency property (100 would be a full circle). Value is registered with
 * AffectsRender and coerced into range, so each change redraws the shape. DefiningGeometry
 * rebuilds the arc each time from the current RenderSize and StrokeThickness. The static
 * constructor also overrides the Shape defaults with a green stroke, a transparent fill and a
 * stroke thickness of 10.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
namespace LcpStand.Controls
{

    public class CircularProgress : Shape
    {
        public static readonly DependencyProperty ValueProperty;
        static FrameworkPropertyMetadata valueMetadata;

        static CircularProgress()
        {


            // Default is 0; AffectsRender makes every new Value trigger a redraw, and CoerceValue
            // runs before the value is stored.
            valueMetadata = new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, null, CoerceValue);
            ValueProperty = DependencyProperty.Register(
                "Value",
                typeof(double),
                typeof(CircularProgress),
                valueMetadata);


            // Frozen so this single brush instance can be shared as the default stroke of every
            // CircularProgress.
            Brush brush = new SolidColorBrush(Color.FromArgb(255, 6, 176, 37));
            brush.Freeze();
            Shape.StrokeProperty.OverrideMetadata(
                typeof(CircularProgress),
                new FrameworkPropertyMetadata(brush));
            Shape.FillProperty.OverrideMetadata(
                    typeof(CircularProgress),
                    new FrameworkPropertyMetadata(Brushes.Transparent));

            Shape.StrokeThicknessProperty.OverrideMetadata(
                 typeof(CircularProgress),
                 new FrameworkPropertyMetadata(10.0));
        }

        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Clamps to 0..99.999, so 150 becomes 99.999 and -5 becomes 0. Stopping just short of 100
        /// keeps the arc's end from landing on its start point, because an arc with identical
        /// endpoints draws nothing.
        /// </summary>
        static object CoerceValue(DependencyObject depObj, object baseVal)
        {
            return Math.Max(Math.Min((double)baseVal, 99.999), 0);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double angle1 = 90;
                // End angle in degrees, measured counter-clockwise from the positive x-axis: Value
                // 25 gives 0 (three o'clock) and Value 50 gives -90 (six o'clock).
                double angle2 = 90 - Value / 100 * 360;

                // The radii shrink by one stroke thickness so that the stroke, which is centred on
                // the path, stays inside the render bounds; e.g. 100x100 with thickness 10 gives
                // radius 45.
                double w = Math.Max(0, RenderSize.Width - StrokeThickness);
                double h = Math.Max(0, RenderSize.Height - StrokeThickness);


                double startX = w / 2 * Math.Cos(angle1 * Math.PI / 180);
                double startY = h / 2 * Math.Sin(angle1 * Math.PI / 180);

                double endX = w / 2 * Math.Cos(angle2 * Math.PI / 180);
                double endY = h / 2 * Math.Sin(angle2 * Math.PI / 180);


                StreamGeometry sg = new StreamGeometry();

                using (StreamGeometryContext context = sg.Open())
                {
                    // Y is subtracted from the centre because screen Y grows downward, so angle 90
                    // puts the start point at the top centre.
                    context.BeginFigure(new Point(
                        RenderSize.Width / 2 + startX,
                        RenderSize.Height / 2 - startY), true, false);

                    // The large-arc flag is set once the sweep exceeds 180 degrees, which happens
                    // for Value above 50; without it ArcTo would take the short way round.
                    context.ArcTo(new Point(
                        RenderSize.Width / 2 + endX,
                        RenderSize.Height / 2 - endY),
                        new Size(w / 2, h / 2),
                        0.0,
                        angle1 - angle2 > 180,
                        SweepDirection.Clockwise,
                        true,
                        false);
                }

                return sg;
            }
        }
    }



}
