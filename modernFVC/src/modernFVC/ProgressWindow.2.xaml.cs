/*
 * A progress dialog that runs an asynchronous job on a pool thread once it has loaded, then closes
 * itself, showing any exception's message in a message window first. One constructor takes any job
 * with a fixed range. The other runs ThreadProc, which reads device XML elements, or writes them
 * and reads them back, through a DataFeeder, fitting each pass into its own slice of the bar. The
 * cancel command cancels the caller's token source, and the token is passed to every feeder call.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Configurator;
using modernFVC.Annotations;
using modernFVC.ViewModels;
using modernFVC.Views;
using Jalmenex.Base;

namespace modernFVC
{
	public partial class ProgressWindow : INotifyPropertyChanged
	{
		private readonly Device _cfg;
		private readonly XmlElement[] _listElements;
		private readonly bool _isRead;
		private DataFeeder _df;
		private readonly bool _allSetups;
		private double _minValue;
		private double _maxValue = 1;
		private double _value;
		private string _labelText;
		private ICommand _cancelCommand;
		private CancellationToken _token;
		private Func<ProgressWindow, Task> _action;

		public double MinValue
		{
			get => _minValue;
			set
			{
				if (_minValue == value)
				{
					return;
				}

				_minValue = value;
				OnPropertyChanged();
			}
		}

		public double MaxValue
		{
			get => _maxValue;
			set
			{
				if (_maxValue == value)
				{
					return;
				}

				_maxValue = value;
				OnPropertyChanged();
			}
		}

		public double Value
		{
			get => _value;
			set
			{
				if (_value == value)
				{
					return;
				}

				_value = value;
				OnPropertyChanged();
			}
		}

		public string LabelText
		{
			get => _labelText;
			set
			{
				if (string.Equals(_labelText, value, StringComparison.Ordinal))
				{
					return;
				}

				_labelText = value;
				OnPropertyChanged();
			}
		}

		public ICommand CancelCommand
		{
			get => _cancelCommand;
			set
			{
				if (Equals(_cancelCommand, value))
				{
					return;
				}

				_cancelCommand = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The range is not set here; Start computes it from the element count once the window has
		/// loaded.
		/// </summary>
		public ProgressWindow(string title, bool allSetups, Device cfg, XmlElement[] listElements, bool isRead,
			CancellationTokenSource source)
		{
			_cfg = cfg;
			_allSetups = allSetups;
			_listElements = listElements;
			_isRead = isRead;
			_action = Start;
			LabelText = title;
			_token = source.Token;
			CancelCommand = new ActionCommand(_ => source.Cancel(), true);
			InitializeComponent();
			Loaded += ProgressWindow_Loaded;
			DataContext = this;
		}

		/// <summary>
		/// The job receives this window and must update Value itself within min..max.
		/// </summary>
		public ProgressWindow(string title, int min, int max, Func<ProgressWindow, Task> action,
			CancellationTokenSource source)
		{
			MinValue = min;
			MaxValue = max;

			_action = action;
			InitializeComponent();

			_token = source.Token;
			CancelCommand = new ActionCommand(_ => source.Cancel(), true);
			Loaded += ProgressWindow_Loaded;
			DataContext = this;
			LabelText = title;
		}

		private async void ProgressWindow_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Running the job on a pool thread keeps the UI thread free while the feeder
				// works.
				await Task.Run(async () => await _action(this));
			}
			catch (Exception exception)
			{
				MessageWindow.Show(exception.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
			}

			// Reached after both success and failure, so the window always closes once the job
			// ends.
			Close();
		}

		private async Task Start(ProgressWindow progress)
		{
			MinValue = 0;
			// Each pass covers one length of the list. With 10 elements, a read gives 10 and a
			// write plus read-back gives 20; for all setups these double to 20 and 40.
			MaxValue = _isRead ? _listElements.Length : _listElements.Length * 2;
			if (_allSetups)
			{
				MaxValue *= 2;
			}

			await ThreadProc();
		}

		public async Task ThreadProc()
		{
			// With no element list nothing is opened, and the job finishes after the short delay.
			if (_listElements != null)
			{
				var result = _isRead
					? _cfg.OpenFeeder(null, false, false)
					: _cfg.OpenFeederEnableEeprom();
				// On an open error the method returns without a message, and the window simply
				// closes.
				if (result.IsError)
				{
					return;
				}

				_df = result.Data;
				if (_df != null)
				{
					var action = new DelayAction();
					try
					{
					if (_isRead)
					{
						_df.ReadXmlData(_listElements, new Progress<int>(i => { Value = i; }), true,
							_token);
						if (_allSetups)
						{
							// The second read uses the other setup flag and is shifted by half the
							// range, e.g. 10 elements give MaxValue 20 and an offset of 10.
							_df.ReadXmlData(_listElements, new Progress<int>(i => { Value = i + MaxValue / 2; }),
								false, _token);
						}
					}
					else if (!_allSetups)
					{
						_df.WriteXmlData(_listElements, new Progress<int>(i => { Value = i; }), true, _token,
							action);
						_df.ReadXmlData(_listElements,
							new Progress<int>(i => { Value = i + MaxValue * 1.0 / 2; }), true,
							_token);
					}
					else
					{
						// With all setups there are four passes, write and read for each setup,
						// and each pass is shifted by one more quarter of MaxValue.
						_df.WriteXmlData(_listElements, new Progress<int>(i => { Value = i; }), true,
							_token, action);
						_df.WriteXmlData(_listElements,
							new Progress<int>(i => { Value = i + MaxValue * 1.0 / 4; }), false,
							_token, action);
						_df.ReadXmlData(_listElements,
							new Progress<int>(i => { Value = i + MaxValue * 2.0 / 4; }), true,
							_token);
						_df.ReadXmlData(_listElements,
							new Progress<int>(i => { Value = i + MaxValue * 3.0 / 4; }), false,
							_token);
					}

					}
					finally
					{
						// Uninit runs even if a pass throws or is cancelled, so the feeder is
						// released before the window closes.
						_df.Uninit();
					}

				}
			}

			await Task.Delay(10);
		}

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		private void CancelClick(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Given to the write calls; it pauses for one second after one particular register address
		/// and does nothing for any other.
		/// </summary>
		public class DelayAction : ISpecificAction
		{
			public async Task Do(int regAddress, int arrayId)
			{
				if (regAddress == 119)
				{
					await Task.Delay(1000);
				}
			}
		}
	}
}
