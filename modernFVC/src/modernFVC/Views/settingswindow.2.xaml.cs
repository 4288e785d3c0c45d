/*
 * Builds an editable list of settings for one device configuration and writes the edits back to
 * that configuration only when the user confirms. Each Setting gets a label, a section, a starting
 * value read from cfg, a callback that writes into cfg, and optionally a fixed list of choices.
 * Non-mobile devices get protocol, serial port, address, baud rate and port flags. Mobile devices
 * get a Wi-Fi access point and password instead, and their polling fields are disabled. On OK
 * every setting must validate, and a non-mobile device must not share a port and address with
 * another device; only then is Save called on each setting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FVC;
using mcfvc.Models.Validation;
using modernFVC.annotations;

namespace modernFVC.Views
{
    /// <summary>
    /// Логика взаимодействия для SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The device being edited; InitSettings reads its current values and every setter callback
        /// writes back into it.
        /// </summary>
        private Configurator.Device cfg;
        /// <summary>
        /// Kept as fields so Ok_Click can read their current Value for the port/address clash
        /// check; on mobile devices portName holds the access point setting and address stays null.
        /// </summary>
        private Setting portName;
        private Setting address;

        public SettingsWindow(Configurator.Device cfg = null)
        {
            // cfg must be assigned before InitSettings, whose initial values and callbacks all
            // read it.
            this.cfg = cfg;
            InitializeComponent();
            DataContext = this;

            // Fills the Settings collection, which is then wrapped in a view grouped by each
            // setting's Type for display.
            InitSettings(Settings, cfg.isMobile);

            Collection = new ListCollectionView(Settings);
            Collection.GroupDescriptions.Add(new PropertyGroupDescription("Type"));
        }

        private void InitSettings(IList<ISetting> Settings, bool isMobile)
        {
            var rule = new IsNotNullOrEmptyRule<string> {ValidationMessage = "Поле не должно быть пустым!"};

            var sectionNameMain = "Общие настройки";
            var sectionPolling = "Настройки опроса";

            // Name and comment are both capped at 60 characters.
            Settings.Add(new Setting("Имя", sectionNameMain, cfg.Name, val => cfg.Name = val)
            {
                Validations = { new LengthRule(60, RangeType.Max) {ValidationMessage = "Поле не должно быть длиннее 60 символов"} }
            });

            Settings.Add(new Setting("Комментарий", sectionNameMain, cfg.Comment, val => cfg.Comment = val)
            {
                Validations = { new LengthRule(60, RangeType.Max) {ValidationMessage = "Поле не должно быть длиннее 60 символов"} }
            });

            var items = new[] {"Да", "Нет"};

            // Shows the first choice when the port is not offline, otherwise the second.
            Settings.Add(new Setting("Включен в работу", sectionNameMain, !cfg.port.isOffline ? items[0] : items[1],
                s =>
                {
                    // Any value other than the first choice means offline, and IsWork is kept as
                    // the inverse; e.g. choosing the second item sets isOffline true and IsWork
                    // false.
                    cfg.port.isOffline = items[0] != s;
                    cfg.IsWork = !cfg.port.isOffline;
                }, items));


                if (!isMobile) {
                string[] protocols;
                // These three device types are offered Modbus RTU only; all other types can also
                // choose the internal protocol.
                if (cfg.DeviceType == Configurator.DeviceType.ЭлектронныйСчетчик ||
                    cfg.DeviceType == Configurator.DeviceType.ТСРВ024 ||
                    cfg.DeviceType == Configurator.DeviceType.ИВТМ)
                    protocols = new[] { "Modbus RTU" };
                else
                    protocols = new[] { "Внутренний протокол ПЧВ", "Modbus RTU"};

                // For the Modbus-only types the callback ignores the chosen text and always stores
                // ModbusRTU; for the others the first choice maps to ПЧВ and any other value to
                // ModbusRTU.
                if (cfg.DeviceType == Configurator.DeviceType.ЭлектронныйСчетчик ||
                    cfg.DeviceType == Configurator.DeviceType.ТСРВ024 ||
                    cfg.DeviceType == Configurator.DeviceType.ИВТМ)
                    Settings.Add(new Setting("Протокол", sectionNameMain, protocols[0],
                        s => cfg.ConnectionProtocol = Configurator.DataFeeder.Protocol.ModbusRTU, protocols));
                else
                    Settings.Add(new Setting("Протокол", sectionNameMain, cfg.ConnectionProtocol == Configurator.DataFeeder.Protocol.ПЧВ ? protocols[0] : protocols[1],
                        s => cfg.ConnectionProtocol = protocols[0] == s ? Configurator.DataFeeder.Protocol.ПЧВ : Configurator.DataFeeder.Protocol.ModbusRTU, protocols));

                // Choices are the serial port names present on this machine when the window opens.
                var ports = System.IO.Ports.SerialPort.GetPortNames();
                portName = new Setting("Порт", sectionNameMain, cfg.port.portname, selectedPortName =>
                        {
                            cfg.port.portname = selectedPortName;
                        }, ports);
                Settings.Add(portName);

                // Digits-only and 1–255 validations guard the int.Parse in the callback.
                address = new Setting("Адрес", sectionNameMain, cfg.address.ToString(), val => cfg.address = int.Parse(val))
                {
                    IsEnabled = true,
                    Validations =
                    {
                        new IsNumbersRule() {ValidationMessage = "Поле должно содержать только цифры"},
                        new IsRangeRule(1, 255) {ValidationMessage = "\"Адрес\" должен быть в диапазоне 1-255"}
                    }
                };
                Settings.Add(address);

                // TryParse writes straight into baud, so text that fails to parse leaves it at 0;
                // the choices are fixed standard rates.
                Settings.Add(new Setting("Скорость", sectionNameMain, cfg.port.baud.ToString(),
                    s => int.TryParse(s, out cfg.port.baud), new[] { "2400", "4800", "9600", "19200", "38400", "57600", "115200" }));

                // Four flags are filled from the current port by PortToSetup and written back by
                // SetupToPort when saved.
                var portSetup = new bool[4];
                AddDeviceWindow.PortToSetup(cfg.port, portSetup);

                Settings.Add(new ArraySetting("Настройки порта", sectionNameMain, portSetup, 
                    bools => { AddDeviceWindow.SetupToPort(cfg.port, bools); }));

            }

            // The polling fields are always added but disabled on mobile devices; timeouts and
            // pauses must be 1–5000 ms and retries 1–10.
            Settings.Add(new Setting("Время ожидания ответа (мс)", sectionPolling, cfg.TimeOut.ToString(),
                    s => cfg.TimeOut = int.Parse(s))
            {
                IsEnabled = !isMobile,
                Validations =
                    {
                        new IsNumbersRule() { ValidationMessage = "Поле должно содержать только цифры" },
                        new IsRangeRule(1, 5000) { ValidationMessage = "\"Время ожидания ответа (мс)\" должно быть в диапазоне 1-5000" }
                    }
            });

            Settings.Add(new Setting("Количество попыток", sectionPolling, cfg.Retry.ToString(),
                    s => cfg.Retry = int.Parse(s))
            {
                IsEnabled = !isMobile,
                Validations =
                    {
                        new IsNumbersRule() { ValidationMessage = "Поле должно содержать только цифры" },
                        new IsRangeRule(1, 10) { ValidationMessage = "\"Количество попыток\" должно быть в диапазоне 1-10" }
                    }
            });
            Settings.Add(new Setting("Пауза между попытками (мс)", sectionPolling, cfg.RetryDelay.ToString(),
                    s => cfg.RetryDelay = int.Parse(s))
            {
                IsEnabled = !isMobile,
                Validations =
                    {
                        new IsNumbersRule() { ValidationMessage = "Поле должно содержать только цифры" },
                        new IsRangeRule(1, 5000) { ValidationMessage = "\"Пауза между попытками (мс)\" должна быть в диапазоне 1-5000" }
                    }
            });
            Settings.Add(new Setting("Пауза между запросами (мс)", sectionPolling, cfg.Delay.ToString(),
                    s => cfg.Delay = int.Parse(s))
            {
                IsEnabled = !isMobile,
                Validations =
                    {
                        new IsNumbersRule() { ValidationMessage = "Поле должно содержать только цифры" },
                        new IsRangeRule(1, 5000) { ValidationMessage = "\"Пауза между запросами (мс)\" должна быть в диапазоне 1-5000" }
                    }
            });

            if (isMobile)
            {
                // Stays null when listing access points throws; the exception goes to the console
                // and the setting gets null as its choices.
                string[] ssidNames = null;
                try
                {
                    ssidNames = new SimpleWifi.Wifi().GetAccessPoints().Select(x => x.Name).ToArray();
                }
                catch (Exception bug) { Console.WriteLine(bug); }

                // Reuses the portName field for the access point; Ok_Click skips the clash check
                // on mobile devices, so that field is not compared against other devices there.
                portName = new Setting("Имя точки доступа", sectionNameMain, cfg.ApName, selectedPortName =>
                    {
                        cfg.ApName = selectedPortName;
                    }, ssidNames);
                Settings.Add(portName);

                Settings.Add(new Setting("Пароль", sectionNameMain, cfg.Password, s => cfg.Password = s));
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Created at declaration so the constructor can fill it before the grouped view is built.
        /// </summary>
        private ObservableCollection<ISetting> settings = new ObservableCollection<ISetting>();
        private ListCollectionView collection;

        public ObservableCollection<ISetting> Settings
        {
            get => settings;
            set
            {
                // Same-instance assignments return early, so PropertyChanged is not raised.
                if (Equals(settings, value))
                    return;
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
                    return;
                collection = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, e.g. "Settings" from its setter.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void listData_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
           
        }

        /// <summary>
        /// Closes without calling Save on any setting.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {

            // FirstOrDefault stops at the first setting whose Validate returns false, so settings
            // after it are not validated.
            var errors = Settings.FirstOrDefault(x => !x.Validate());
            if (errors != null)
            {
                MessageWindow.Show("Проверьте введенные данные", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            //берём порт и адрес из формы где мы их задаём и если настройки перекрываются с уже созданными устройствами 
            //оповещаем об этом пользователя
            if (!cfg.isMobile && App.devices.Exists(x => x.port.portname == portName.Value && x.address == int.Parse(address.Value) && x != this.cfg))
            {
                // The clash check compares each other device in App.devices with the entered port
                // name and parsed address; x != cfg excludes the device being edited.
                MessageWindow.Show("Выбраный порт занят прибором с таким же адресом", "Ошибка!", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }
            // Reached only when validation and the clash check both passed.
            foreach (var setting in Settings)
            {
                setting.Save();
            }

            Close();
        }
    }
}
