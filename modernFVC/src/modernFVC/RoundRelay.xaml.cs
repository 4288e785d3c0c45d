/*
 * A round indicator control: State picks the ColorOn or ColorOff brush for the Border background,
 * and Size sets the border's side and corner radius. Both brushes are cached in _colorOn and
 * _colorOff. The cache is seeded in the constructor and refreshed by each colour's change
 * callback, and the State callback and Loaded handler read only the cache. The Loaded handler
 * paints the first background because the State callback runs only when State changes value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace modernFVC
{
    /// <summary>
    /// Логика взаимодействия для RoundRelay.xaml
    /// </summary>
    public partial class RoundRelay : UserControl
    {
        public RoundRelay()
        {
            this.InitializeComponent();
            // Change callbacks do not run for default values, so the caches are seeded from the
            // current values here; otherwise they would stay null until a colour was set.
            _colorOn = ColorOn;
            _colorOff = ColorOff;

            this.Loaded += RoundRelay_Loaded;
        }

        

        private void RoundRelay_Loaded(object sender, RoutedEventArgs e)
        {
            var color = State ? _colorOn : _colorOff;

            Border.Background = color;
        }

        public static readonly DependencyProperty ColorOffProperty =
        DependencyProperty.Register(
            nameof(ColorOff), typeof(Brush), typeof(RoundRelay),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 0, 0)), ColorOffChanged));

        private Brush _colorOff;
        public Brush ColorOff
        {
            get => (Brush)GetValue(ColorOffProperty);
            set => SetValue(ColorOffProperty, value);
        }

        private static void ColorOffChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var ctrl = (RoundRelay)depObj;
            var val = (Brush)args.NewValue;

            ctrl._colorOff = val;
        }


        public static readonly DependencyProperty ColorOnProperty =
        DependencyProperty.Register(
            nameof(ColorOn), typeof(Brush), typeof(RoundRelay),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255)), ColorOnChanged));

        private Brush _colorOn;
        public Brush ColorOn
        {
            get => (Brush)GetValue(ColorOnProperty);
            set => SetValue(ColorOnProperty, value);
        }


        private static void ColorOnChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var ctrl = (RoundRelay)depObj;
            var val = (Brush)args.NewValue;


            ctrl._colorOn = val;
        }

        public static readonly DependencyProperty StateProperty =
        DependencyProperty.Register(
            nameof(State), typeof(bool), typeof(RoundRelay),
            new UIPropertyMetadata(false, StatePropertyChanged));




        public bool State
        {
            get => (bool)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }


        private static void StatePropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var ctrl = (RoundRelay)depObj;
            var val = (bool)args.NewValue;

            var border = ctrl.Border;
            // Reads the cached brushes, so a colour changed while State stays the same shows only
            // after the next State change or the next load.
            border.Background = val ? ctrl._colorOn : ctrl._colorOff;
        }

        public static readonly DependencyProperty SizeProperty =
        DependencyProperty.Register(
            nameof(Size), typeof(int), typeof(RoundRelay),
            new UIPropertyMetadata(10, SizePropertyChanged));

        public int Size
        {
            get => (int)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }


        /// <summary>
        /// Runs only when Size changes value, so a Size left at its default of 10 leaves the
        /// border's width, height and radius untouched.
        /// </summary>
        private static void SizePropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {


            var ctrl = (RoundRelay)depObj;
            var border = ctrl.Border;
            var size = (int)args.NewValue;

            border.Width = size;
            border.Height = size;
            // Each radius equals the full side, more than half of it, so the corners meet and the
            // border draws as a circle; Size 24 gives a 24x24 circle.
            border.CornerRadius = new CornerRadius(size, size, size, size);

        }
    }
}
