/*
 * Builds an editable list of settings for one Configurator.Device and writes them back only when
 * OK passes every check. The constructor fills an ObservableCollection with Setting and
 * ArraySetting rows. Each row holds its starting value, its own validation rules and a save
 * callback that writes into the device. The collection is then wrapped in a ListCollectionView
 * grouped by each row's Type, the category name. Serial-port rows appear only for non-mobile
 * devices, and access-point and password rows only for mobile ones. On OK the rows are validated,
 * a non-mobile device is checked for a port and address clash with other devices, and then each
 * row's Save runs in list order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Controls;
using System.Resources;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using Configurator;
using mcfvc.Models.Validation;
using Protocol = Configurator.DataFeeder.Protocol;
using SimpleWifi;

namespace modernFVC.Views
{
    /// <summary>
    /// SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Rows in the order they were added; also the source of the grouped Collection view.
        /// </summary>
        private ObservableCollection<ISetting> settings = new ObservableCollection<ISetting>();
        private Configurator.Device cfg;
        private ListCollectionView collection;
        /// <summary>
        /// Kept so Ok_Click can read the chosen port; for mobile devices it ends up holding the
        /// access-point row instead.
        /// </summary>
        private Setting portName;
        /// <summary>
        /// Kept so Ok_Click can read the address for the clash check; set only for non-mobile
        /// devices.
        /// </summary>
        private Setting address;

        #region Свойства

        public ObservableCollection<ISetting> Settings
        {
            get => settings;
            set
            {
                // Reference comparison: assigning the same collection raises no PropertyChanged.
                if (Equals(settings, value))
                {
                    return;
                }

                settings = value;
                OnPropertyChanged();
            }
        }

        public ListCollectionView Collection
        {
            get => collection;
            set
            {
                if (Equals(collection, value))
                {
                    return;
                }

                collection = value;
                OnPropertyChanged();
            }
        }

        #endregion

        public SettingsWindow(Configurator.Device cfg = null)
        {
            this.cfg = cfg;
            this.InitializeComponent();
            this.DataContext = this;
            // The device's isMobile flag decides which rows are created.
            InitSettings(Settings, cfg.isMobile);
            Collection = new ListCollectionView(Settings);
            // Groups rows by their Type string, so "Общие настройки" and "Настройки опроса" become
            // two headed sections.
            Collection.GroupDescriptions.Add(new PropertyGroupDescription("Type"));
        }

        private void InitSettings(IList<ISetting> Settings, bool isMobile)
        {
            IsNotNullOrEmptyRule<string> isNotNullOrEmptyRule = new IsNotNullOrEmptyRule<string>();
            isNotNullOrEmptyRule.ValidationMessage = "Поле не должно быть пустым!";

            #region Общие настройки

            const string category1 = "Общие настройки";

            // Each row gets the current value as text and a lambda that writes edited text back
            // into cfg. Nothing is written until Save.
            Settings.Add(new Setting("Имя", category1, cfg.Name,
                    val => cfg.Name = val,
                    null)
                {
                    Validations =
                    {
                        new LengthRule(60, RangeType.Max)
                            {ValidationMessage = "Поле не должно быть длиннее 60 символов"}
                    }
                }
            );
            Settings.Add(new Setting("Комментарий", category1, cfg.Comment,
                    val => cfg.Comment = val,
                    null)
                {
                    Validations =
                    {
                        new LengthRule(60, RangeType.Max)
                            {ValidationMessage = "Поле не должно быть длиннее 60 символов"}
                    }
                }
            );

            string[] items = {"Да", "Нет"};
            // Shown as "Да" when the port is not offline. On save, any text other than "Да" marks
            // the port offline, and IsWork is set to the opposite of isOffline.
            Settings.Add(new Setting("Включен в работу", category1, !cfg.port.isOffline ? items[0] : items[1],
                (s) =>
                {
                    cfg.port.isOffline = items[0] != s;
                    cfg.IsWork = !cfg.port.isOffline;
                },
                items
            ));
            if (!isMobile)
            {
                // These device types offer only Modbus RTU. The list has one entry, and saving
                // always sets ModbusRTU whatever is selected.
                var protocols = (cfg.DeviceType == DeviceType.ASU || cfg.DeviceType == DeviceType.U_F
                    || cfg.DeviceType == DeviceType.ALSU || cfg.DeviceType == DeviceType.OMU)
                    ? new[] {"Modbus RTU"}
                    : new[] {"Внутренний протокол ПЧВ", "Modbus RTU"};

                if (cfg.DeviceType == DeviceType.ASU || cfg.DeviceType == DeviceType.U_F
                    || cfg.DeviceType == DeviceType.ALSU || cfg.DeviceType == DeviceType.OMU)
                {
                    Settings.Add(new Setting("Протокол", category1, protocols[0],
                        (s) =>
                        {
                            cfg.ConnectionProtocol = Protocol.ModbusRTU;
                        },
                        protocols
                    ));
                }
                else
                {
                    // The first entry maps to FC. Any other selection maps to Modbus RTU.
                    Settings.Add(new Setting("Протокол", category1,
                        (cfg.ConnectionProtocol == Protocol.FC) ? protocols[0] : protocols[1],
                        (s) =>
                        {
                            cfg.ConnectionProtocol = (protocols[0] == s)
                                ? Protocol.FC
                                : Protocol.ModbusRTU;
                        },
                        protocols
                    ));
                }
                // The port list is whatever serial ports the system reports right now. The current
                // port name is passed as the value even if it is not among them.
                var portNames = SerialPort.GetPortNames();

                portName = new Setting("Порт", category1, cfg.port.portname,
                    selectedPortName => cfg.port.portname = selectedPortName,
                    portNames);
                Settings.Add(portName);
                // Int32.Parse is reached only after Ok_Click has seen every row validate, so the
                // digits-only and 1–255 rules keep the parse in range.
                address = new Setting("Адрес", category1, cfg.address.ToString(),
                        val => cfg.address = Int32.Parse(val),
                        null)
                    { Validations = 
                    { 
                        new IsNumbersRule{ValidationMessage = "Поле должно содержать только цифры"},
                        new IsRangeRule(1, 255){ValidationMessage = "\"Адрес\" должен быть в диапазоне 1-255"}},
                        IsEnabled = true
                    };
                Settings.Add(address);
                // Every listed speed parses as an integer; if the text did not, TryParse would
                // leave baud at 0.
                Settings.Add(new Setting("Скорость", category1, cfg.port.baud.ToString(),
                    s => Int32.TryParse(s, out cfg.port.baud),
                    new[] { "2400", "4800", "9600", "19200", "38400", "57600", "115200" }));
                // The port's options are unpacked into four flags. On save, the same array is
                // packed back into cfg.port by SetupToPort.
                var setup = new bool[4];
                AddDeviceWindow.PortToSetup(cfg.port, setup);
                Settings.Add(new ArraySetting("Настройки порта", category1, setup,
                    bools => AddDeviceWindow.SetupToPort(cfg.port, bools)));
            }


            #endregion

            #region Настройки опроса

            const string category2 = "Настройки опроса";

            // On mobile these rows are shown disabled, but Save still runs for them and writes the
            // unchanged value back.
            Settings.Add(new Setting("Время ожидания ответа (мс)", category2, cfg.TimeOut.ToString(),
                    s => cfg.TimeOut = Int32.Parse(s),
                    null)
                {
                    IsEnabled = !isMobile,
                    Validations =
                    {
                        new IsNumbersRule{ValidationMessage = "Поле должно содержать только цифры"},
                        new IsRangeRule(1, 5000){ValidationMessage = "\"Время ожидания ответа (мс)\" должно быть в диапазоне 1-5000"}
                    }
                }
            );
            Settings.Add(new Setting("Количество попыток", category2, cfg.Retry.ToString(),
                    s => cfg.Retry = Int32.Parse(s),
                    null)
                {
                    IsEnabled = !isMobile,
                    Validations =
                    {
                        new IsNumbersRule{ValidationMessage = "Поле должно содержать только цифры"},
                        new IsRangeRule(1, 10){ValidationMessage = "\"Количество попыток\" должно быть в диапазоне 1-10"}
                    }
                }
            );
            Settings.Add(new Setting("Пауза между попытками (мс)", category2, cfg.RetryDelay.ToString(),
                    s => cfg.RetryDelay = Int32.Parse(s),
                    null)
                {
                    IsEnabled = !isMobile,
                    Validations =
                    {
                        new IsNumbersRule{ValidationMessage = "Поле должно содержать только цифры"},
                        new IsRangeRule(1, 5000){ValidationMessage = "\"Пауза между попытками (мс)\" должна быть в диапазоне 1-5000"}
                    }
                }
            );
            Settings.Add(new Setting("Пауза между запросами (мс)", category2, cfg.Delay.ToString(),
                    s => cfg.Delay = Int32.Parse(s),
                    null)
                {
                    IsEnabled = !isMobile,
                    Validations =
                    {
                        new IsNumbersRule{ValidationMessage = "Поле должно содержать только цифры"},
                        new IsRangeRule(1, 5000){ValidationMessage = "\"Пауза между запросами (мс)\" должна быть в диапазоне 1-5000"}
                    }
                }
            );
            #endregion


            // Mobile devices get Wi-Fi rows instead. They carry category1, so they appear in the
            // general group, after the polling rows in list order.
            if (isMobile)
            {
                string[] apNames = null;
                try
                {
                    // If scanning for access points throws, the error goes to the console and
                    // apNames stays null, so the name row has no item list.
                    apNames = new Wifi().GetAccessPoints().Select(x => x.Name).ToArray();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                portName = new Setting("Имя точки доступа", category1, cfg.ApName,
                    s => cfg.ApName = s,
                    apNames);
                Settings.Add(portName);
                Settings.Add(new Setting("Пароль", category1, cfg.Password,
                    s => cfg.Password = s,
                    null));
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void listData_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Validation stops at the first row that fails, which shows one error and saves
            // nothing.
            if (Settings.FirstOrDefault(x => x.Validate() == false) != null)
            {
                MessageWindow.Show("Проверьте введенные данные", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (!cfg.isMobile)
            {
                // A clash is another device, not this one by reference, on the same port name with
                // the same address. For example, two devices on the same port both at address 5
                // are refused.
                bool checkPort = App.devices.Exists(x => x.port.portname == portName.Value && x.address == Int32.Parse(address.Value) && x != cfg);
                if (checkPort)
                {
                    MessageWindow.Show("Выбраный порт занят прибором с таким же адресом", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            
            // Saves run in list order and write straight into cfg, so cfg is changed only after
            // all checks pass.
            foreach (var setting in Settings)
            {
                setting.Save();
            }

            // Setting DialogResult closes the window and returns true to the ShowDialog caller;
            // Cancel and Close leave no true result.
            DialogResult = true;
        }


        #region Реализация интерфейсов

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null reference.
            var handler = PropertyChanged;
            handler?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// [CallerMemberName] fills in the calling property's name, so setters can call
        /// OnPropertyChanged() bare.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #endregion
    }
}
