/*
 * Draws a round indicator whose Border background shows State, using the ColorOn brush (white by
 * default) or the ColorOff brush (black by default). Size sets the Border's width, height and
 * corner radius together. Each property applies through its change callback, and the Loaded
 * handler paints the first background because a State left at false never fires a change. Changing
 * a colour alone does not repaint; the new brush is used on the next State change or load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace modernFVC
{
	public partial class RoundRelay : UserControl
	{
		public static readonly DependencyProperty ColorOffProperty = DependencyProperty.Register(
			"ColorOff",
			typeof(Brush),
			typeof(RoundRelay),
			new UIPropertyMetadata( new SolidColorBrush(Color.FromRgb(0, 0, 0)), ColorOffChanged)
		);

		/// <summary>
		/// Cached copy of ColorOff. Only the change callback writes it; the background choice reads
		/// the property, which also holds the default.
		/// </summary>
		private Brush _colorOff;
		public Brush ColorOff {
			get { return (Brush)GetValue(ColorOffProperty); }
			set { SetValue(ColorOffProperty, value); }
		}

		private static void ColorOffChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
		{
			var relay = (RoundRelay)depObj;
			relay._colorOff = (Brush)args.NewValue;
		}



		public static readonly DependencyProperty ColorOnProperty = DependencyProperty.Register(
			"ColorOn",
			typeof(Brush),
			typeof(RoundRelay),
			new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255)), ColorOnChanged)
		);
		
		/// <summary>
		/// Written only by ColorOnChanged; the background choice reads the ColorOn property
		/// instead.
		/// </summary>
		private Brush _colorOn;
		public Brush ColorOn {
			get { return (Brush)GetValue(ColorOnProperty); }
			set { SetValue(ColorOnProperty, value); }
		}
		
		private static void ColorOnChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
		{
			var relay = (RoundRelay)depObj;
			relay._colorOn = (Brush)args.NewValue;
		}
		


		public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
			"State",
			typeof(bool),
			typeof(RoundRelay),
			new UIPropertyMetadata(false, StatePropertyChanged)
		);

		public bool State {
			get { return (bool)GetValue(StateProperty); }
			set { SetValue(StateProperty, value); }
		}

		private static void StatePropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
		{
			var relay = (RoundRelay)depObj;
			// Runs only when State actually changes value, e.g. false to true picks ColorOn, and
			// true to false picks ColorOff.
			relay.Border.Background = (bool)args.NewValue ? relay.ColorOn : relay.ColorOff;
		}



		public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
			"Size",
			typeof(int),
			typeof(RoundRelay),
			new UIPropertyMetadata(10, SizePropertyChanged)
		);

		public int Size {
			get { return (int)GetValue(SizeProperty); }
			set { SetValue(SizeProperty, value); }
		}

		/// <summary>
		/// Called only when Size changes, so this code never applies the default of 10 to the
		/// Border.
		/// </summary>
		private static void SizePropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
		{
			var relay = (RoundRelay)depObj;
			relay.Border.Width =  (int)args.NewValue;
			relay.Border.Height = (int)args.NewValue;
			// A radius equal to the full side, e.g. 10 on a 10x10 border, exceeds half the side,
			// which WPF scales down so the border renders as a circle.
			relay.Border.CornerRadius = new CornerRadius((int)args.NewValue, (int)args.NewValue, (int)args.NewValue, (int)args.NewValue);
		}


		public RoundRelay()
		{
			InitializeComponent();
			Loaded += RoundRelay_Loaded;
		}

		void RoundRelay_Loaded(object sender, RoutedEventArgs e)
		{
			// Covers the initial state, since a State left at false never fires
			// StatePropertyChanged; unset colours fall back to their registered defaults.
			var background = State ? ColorOn : ColorOff;
			Border.Background = background;
		}
	}
}
