using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Xml;
using Configurator;
using Microsoft.Win32;
using modernFVC.Common;
using modernFVC.Project;
using modernFVC.ViewModels;
using modernFVC.Views;

namespace modernFVC
{
    /// <summary>
    /// The main window: the project's device tree (project, ports, devices, parameter groups), the
    /// pages of the selected device, and the Read and Write buttons the visible page answers.
    /// </summary>
    public partial class MainWindow : Window, IBlurEffected
    {
        /// <summary>The shared buttons; the visible page (BaseView) hooks their Click.</summary>
        public static Button ReadParamsButton;
        public static Button WriteParamsButton;

        private string projectPath;
        private Device shownDevice;

        public Node SelectedNode { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            ReadParamsButton = ReadButton;
            WriteParamsButton = WriteButton;
            NewDeviceType.ItemsSource = new[]
            {
                DeviceType.fvc1, DeviceType.fvc3, DeviceType.fvc_m01, DeviceType.fvc3_m01,
                DeviceType.fvc0_m01, DeviceType.VFD1_m01
            };
            NewDeviceType.SelectedIndex = 0;
        }

        #region Project

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(App.filePath))
                OpenProject(App.filePath);
            else
                BuildTree();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            foreach (var device in App.devices)
                device.CloseViews();
        }

        /// <summary>The XML layout for ".xml" files, the portable (BSON) layout otherwise.</summary>
        private IProjectLoader LoaderFor(string path)
        {
            if (string.Equals(Path.GetExtension(path), ".xml", StringComparison.OrdinalIgnoreCase))
                return new OldProjectLoader(Dispatcher);
            return new PortableProjectLoader(Dispatcher);
        }

        private const string ProjectFilter = "Проект (*.xml)|*.xml|Переносимый проект (*.fvc)|*.fvc";

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = ProjectFilter };
            if (dialog.ShowDialog(this) == true)
                OpenProject(dialog.FileName);
        }

        public void OpenProject(string path)
        {
            var opened = new List<Device>();
            if (!LoaderFor(path).Open(path, opened))
            {
                foreach (var device in opened)
                    device.CloseViews();
                MessageWindow.Show("Не удалось открыть проект " + path, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ShowDevice(null);
            foreach (var device in App.devices)
                device.CloseViews();
            App.devices.Clear();
            App.devices.AddRange(opened);
            SetProjectPath(path);
            BuildTree();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (projectPath == null)
                SaveAs_Click(sender, e);
            else
                SaveProject(projectPath);
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = ProjectFilter };
            if (dialog.ShowDialog(this) == true)
                SaveProject(dialog.FileName);
        }

        public void SaveProject(string path)
        {
            if (!LoaderFor(path).Save(path, App.devices))
            {
                MessageWindow.Show("Не удалось сохранить проект " + path, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            SetProjectPath(path);
            BuildTree();
        }

        private void SetProjectPath(string path)
        {
            projectPath = path;
            App.projectFileName = path;
        }

        #endregion

        #region Devices

        private void AddDevice_Click(object sender, RoutedEventArgs e)
        {
            var type = (DeviceType)NewDeviceType.SelectedItem;
            var port = SelectedNode?.Port ?? SelectedNode?.Device?.port ?? App.devices.FirstOrDefault()?.port;
#pragma warning disable 618
            // The new device gets its own copy of the port, as the loaders give each device one, so
            // its settings (name, "in work") don't change the other devices on that port.
            var device = new Device(projectPath)
            {
                DeviceType = type,
                version3 = type == DeviceType.fvc3 || type == DeviceType.fvc3_m01,
                address = App.devices.Where(x => x.port?.portname == port?.portname).Select(x => x.address).DefaultIfEmpty(0).Max() + 1,
                port = new Port { portname = port?.portname ?? "COM1", baud = port?.baud ?? 19200, parity = port?.parity ?? Parity.None,
                    databits = port?.databits ?? 8, stopbits = port?.stopbits ?? StopBits.One },
                IsWork = true,
                settings = new XmlDocument()
            };
#pragma warning restore 618
            device.Name = device.DevicetypeString;
            device.settings.LoadXml(Template(device));
            if (!EditDevice(device))
                return;
            device.InitViews(ViewManager.GetViews(device, new UiThread(Dispatcher)));
            App.devices.Add(device);
            BuildTree();
        }

        /// <summary>
        /// The parameter template of a device: by its type, and by version3 for fvc1/fvc3 and for
        /// older projects without a type.
        /// </summary>
        public static string Template(Device device)
        {
            switch (device.DeviceType)
            {
                case DeviceType.fvc_m01:
                    return Properties.Resources.template_m01;
                case DeviceType.fvc3_m01:
                    return Properties.Resources.template3_m01;
                case DeviceType.fvc0_m01:
                    return Properties.Resources.template0_m01;
                case DeviceType.VFD1_m01:
                    return Properties.Resources.templateVfd1_m01;
                default:
                    return device.version3 ? Properties.Resources.template3 : Properties.Resources.template;
            }
        }

        private void EditDevice_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedNode?.Device != null && EditDevice(SelectedNode.Device))
                BuildTree();
        }

        /// <summary>
        /// Opens the device settings dialog; true when the user confirmed it.
        /// </summary>
        private bool EditDevice(Device device)
        {
            return new SettingsWindow(device).ShowDialog(this) == true;
        }

        /// <summary>The parameters that differ from their defaults on every device, with export.</summary>
        private void ChangedParams_Click(object sender, RoutedEventArgs e)
        {
            new ChangedParamsWindow(App.devices).ShowDialog(this);
        }

        #endregion

        #region Tree and pages

        /// <summary>Project, then its ports, their devices and each device's parameter groups.</summary>
        private void BuildTree()
        {
            var selected = SelectedNode?.Device;
            Tree.Items.Clear();
            SelectedNode = null;
            var project = new Node(projectPath != null ? Path.GetFileName(projectPath) : "Новый проект", null, null, null, true);
            Tree.Items.Add(project);
            foreach (var portDevices in App.devices.GroupBy(x => x.port?.portname))
            {
                var portNode = new Node(portDevices.Key, project, portDevices.First().port, null) { IsPort = true };
                project.Items.Add(portNode);
                foreach (var device in portDevices)
                {
                    var deviceNode = new Node($"{device.Name} ({device.DevicetypeString}, адрес {device.address})",
                        portNode, device.port, device, false, null, false) { IsDevice = true };
                    portNode.Items.Add(deviceNode);
                    if (device.settings != null)
                        foreach (XmlElement group in XmlConfigHelper.GetAllGroups(device.settings))
                            deviceNode.Items.Add(new Node(group.GetAttribute("name"), deviceNode, device.port, device,
                                false, NodeToArray(group.SelectNodes("item"))));
                    if (device == selected)
                        deviceNode.IsSelected = true;
                }
            }
            ToggleGroupF3Visibility();
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedNode = e.NewValue as Node;
            if (SelectedNode == null)
                return;
            SelectedNode.IsSelectionChanged = !SelectedNode.IsSelectionChanged;
            ShowDevice(SelectedNode.Device);
            // A group node shows its parameters on the device's parameter pages.
            foreach (var page in Pages.Items.OfType<TabItem>().Select(x => x.Content).OfType<ParamsView>())
                ((ParamsViewModel)page.ViewModel).ShowParams(SelectedNode.Group);
            if (SelectedNode.Group != null)
                Pages.SelectedIndex = 0;
        }

        /// <summary>Shows the pages of the device (none for null) on the page it was left on.</summary>
        private void ShowDevice(Device device)
        {
            if (device == shownDevice)
                return;
            shownDevice = null;
            foreach (TabItem tab in Pages.Items)
                tab.Content = null;
            Pages.Items.Clear();
            if (device?.Views != null)
                foreach (var view in device.Views)
                    Pages.Items.Add(new TabItem { Header = view.Title, Content = view });
            shownDevice = device;
            if (Pages.Items.Count > 0)
                Pages.SelectedIndex = Math.Min(Math.Max(device.SelectedViewIndex, 0), Pages.Items.Count - 1);
        }

        private void Pages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == Pages && shownDevice != null && Pages.SelectedIndex >= 0)
                shownDevice.SelectedViewIndex = Pages.SelectedIndex;
        }

        /// <summary>
        /// The toolbar is a focus scope of its own: its click does not take the focus from a page's
        /// text box, whose binding waits for LostFocus. This sends the typed value on before the
        /// page, hooked after this, reads or writes.
        /// </summary>
        private void ReadWrite_Click(object sender, RoutedEventArgs e)
        {
            (FocusManager.GetFocusedElement(this) as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        /// <summary>
        /// Shows or hides the groups of "3." parameters of each device, as the parameter page shows
        /// or hides those parameters (on TMTSV8 and ToroidaSV8, by the control principle).
        /// </summary>
        public static void ToggleGroupF3Visibility()
        {
            if (!(Application.Current?.MainWindow is MainWindow main))
                return;
            foreach (var group in main.Tree.Items.OfType<Node>().SelectMany(x => x.Visit(y => y.Items.OfType<Node>())))
            {
                if (group.Group == null || group.Group.Length == 0 || group.Device == null
                    || (group.Device.DeviceType != DeviceType.TMTSV8 && group.Device.DeviceType != DeviceType.ToroidaSV8))
                    continue;
                if (group.Group.All(x => x.GetAttribute("number").StartsWith("3.")))
                    group.Visibility = IsVectorControl(group.Device) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region Helpers for the pages

        public static XmlElement[] NodeToArray(XmlNodeList list)
        {
            return list.OfType<XmlElement>().ToArray();
        }

        /// <summary>
        /// Whether the drive runs vector control: its control principle (1-01) is not U/f (0). A
        /// drive without that parameter counts as vector-controlled.
        /// </summary>
        public static bool IsVectorControl(Device device)
        {
            var mode = device?.settings?.SelectSingleNode("//item[@number='1-01']") as XmlElement;
            return mode == null || DataFeeder.GetItemAttribute(mode, "read") != "0";
        }

        #endregion

        #region IBlurEffected

        public void EnableBlur(int value)
        {
            Effect = new BlurEffect { Radius = value };
        }

        public void DisableBlur()
        {
            Effect = null;
        }

        #endregion
    }
}
