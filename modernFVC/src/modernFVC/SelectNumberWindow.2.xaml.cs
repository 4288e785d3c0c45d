/*
 * A dialog for choosing one of two setups. The constructor pre-checks the option matching the
 * value passed in; OK stores the choice in SelectedSetupNumber and returns true, while Cancel
 * returns false and leaves the field unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Configurator;

namespace modernFVC
{
	public partial class SelectNumberWindow : INotifyPropertyChanged
	{
		private bool _setup1;
		private bool _setup2;
		public SetupN SelectedSetupNumber;


		public bool Setup1
		{
			get => _setup1;
			set
			{
				if (_setup1 == value)
				{
					return;
				}

				_setup1 = value;
				OnPropertyChanged();
			}
		}

		public bool Setup2
		{
			get => _setup2;
			set
			{
				if (_setup2 == value)
				{
					return;
				}

				_setup2 = value;
				OnPropertyChanged();
			}
		}

		public SelectNumberWindow(SetupN setupNumber)
		{
			// Any value other than _1 preselects the second option.
			if (setupNumber == SetupN._1)
			{
				Setup1 = true;
			}
			else
			{
				Setup2 = true;
			}

			InitializeComponent();
			// The flags are set before DataContext, so bindings pick up the preselected option
			// when it is assigned.
			DataContext = this;
		}

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		private void OkClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			// The first option maps to _1 and anything else to _2; callers read this field after
			// the dialog returns true.
			SelectedSetupNumber = Setup1 ? SetupN._1 : SetupN._2;
			Close();
		}

		private void CancelClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
