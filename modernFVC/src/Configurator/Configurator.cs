/*
 * Starts a desktop configurator for serially connected devices and holds the shared state its
 * forms work on. Main optionally shows a splash screen, launches a separate updater process, then
 * runs frmStart with an optional project file name. Program keeps the open project document, its
 * file name and a list of Port objects. Each Port holds serial connection settings and the Config
 * devices on that port. The remaining types support the UI: sub-item editing event arguments and
 * delegates for list views, a keystroke-filtering text box, a tab control without visible tabs,
 * and an enum of form kinds.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Configurator.Properties;

namespace Configurator;

public class SubItemEventArgs : EventArgs
{
    private ListViewItem _item;
    private int _subItemIndex = -1;

    public SubItemEventArgs(ListViewItem item, int subItem)
    {
        _subItemIndex = subItem;
        _item = item;
    }

    public int SubItem => _subItemIndex;

    public ListViewItem Item => _item;
}

/// <summary>
/// Event arguments that are specific to the control that is fired on end editing.
/// </summary>
public class SubItemEndEditingEventArgs : SubItemEventArgs
{
    private string _text = string.Empty;
    private bool _cancel = true;

    public SubItemEndEditingEventArgs(
        ListViewItem item,
        int subItem,
        string display,
        bool cancel)
        : base(item, subItem)
    {
        _text = display;
        _cancel = cancel;
    }

    /// <summary>
    /// Both properties have setters, so a handler that receives these arguments can change the text
    /// and the cancel flag after construction.
    /// </summary>
    public string DisplayText
    {
        get => _text;
        set => _text = value;
    }

    public bool Cancel
    {
        get => _cancel;
        set => _cancel = value;
    }
}

public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);

public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);

public class NumericTextBox : TextBox
{
    private bool allowSpace;

    // Restricts the entry of characters to digits
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        base.OnKeyPress(e);

        var formatInfo = CultureInfo.InvariantCulture.NumberFormat;

        var decSep = formatInfo.NumberDecimalSeparator;
        var groupSep = formatInfo.NumberGroupSeparator;
        var negSign = formatInfo.NegativeSign;

        var keyInput = e.KeyChar.ToString();

        // Typed characters pass only if they are a digit, '.', ',', '-' or backspace, or a space
        // when AllowSpace is true; setting Text in code bypasses this filter.
        if (char.IsDigit(e.KeyChar))
        {
            // Digits are OK
        }
        else if (keyInput.Equals(decSep)
                 || keyInput.Equals(groupSep)
                 || keyInput.Equals(negSign)
                 || e.KeyChar == '\b')
        {
            // Decimal separator is OK
        }
        else
        {
            if (allowSpace && e.KeyChar == ' ')
            {
            }
            else
            {
                // Consume this invalid key
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Throws FormatException when Text is empty or not a plain integer, for example "-", "1.5" or
    /// "1,000".
    /// </summary>
    public int IntValue => int.Parse(Text, CultureInfo.InvariantCulture);

    // ',' is taken as the decimal separator, like '.': "1,5" is 1.5.
    public decimal DecimalValue => decimal.Parse(Text.Replace(',', '.'), CultureInfo.InvariantCulture);

    public bool AllowSpace
    {
        get => allowSpace;
        set => allowSpace = value;
    }
}

//Структура порт для хранения параметров 
//последовательно подключенных приборов
public class Port
{
    public string portname;
    public int baud;
    public Parity parity;
    public int databits;
    public StopBits stopbits;
    public bool isOffline;
    public XmlElement xml;
    /// <summary>
    /// Starts empty, so CloseAllForms does nothing on a port with no devices.
    /// </summary>
    public List<Config> devices = new();

    /// <summary>
    /// Searches the shared Program.ports list case-insensitively, so "com1" matches "COM1"; returns
    /// the first match, or null if none matches.
    /// </summary>
    public static Port getPort(string name)
    {
        for (var i = 0; i < Program.ports.Count; i++)
            if (string.Compare(Program.ports[i].portname, name, true) == 0)
                return Program.ports[i];
        return null;
    }


    //Закрывает все открытые окна приборов
    public void CloseAllForms()
    {
        // Calls CloseAllForms on each device in list order.
        for (var i = 0; i < devices.Count; i++)
            devices[i].CloseAllForms();
    }
}

//статическая структура для хранения проекта,
//подключенных портов и параметров их соединения
internal static class Program
{
    public static string projectFileName;
    public static XmlDocument project;
    /// <summary>
    /// Shared by all forms and starts empty; getPort searches it in list order.
    /// </summary>
    public static List<Port> ports = new();

    public static Port getPort(string name)
    {
        for (var i = 0; i < ports.Count; i++)
            if (string.Compare(ports[i].portname, name, true) == 0)
                return ports[i];
        return null;
    }

    [STAThread]
    private static void Main(string[] args)
    {
        // With "skipsplash" as the first argument, no splash is shown and filename stays null.
        // With "a.xml", the splash is shown and frmStart receives "a.xml".
        var skipsplash = false;

        if (args.Length != 0 && args[0] == "skipsplash")
            skipsplash = true;

        string filename = null;
        if (args.Length != 0 && !skipsplash)
            filename = args[0];

        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        splashscreen.SplashScreen.Instance.Font = new Font("Tahoma", 12, FontStyle.Regular, GraphicsUnit.Pixel, 0);
        splashscreen.SplashScreen.SetBackgroundImage(Resources.JALMENEX);

        if (!skipsplash)
            splashscreen.SplashScreen.BeginDisplay();

        // This pause of 1.5 seconds runs even when the splash is skipped.
        Thread.Sleep(1500);

        // Runs while the splash is still displayed, before the start form opens.
        UpdaterStart();

        if (!skipsplash)
            splashscreen.SplashScreen.EndDisplay();

        Application.Run(new frmStart(filename));
    }

    public static void UpdaterStart()
    {
        try
        {
            // Returns early if any process named Updater is already running, so only one copy is
            // launched.
            if (Process.GetProcessesByName("Updater").Count() > 0) return;

            var tempFolder = Path.GetTempPath();
            // The version file's address is the setting UpdateUrl (FVC.exe.config); a relative one is taken from the program's folder.
            var updateUrl = new Uri(new Uri(AppDomain.CurrentDomain.BaseDirectory), ConfigurationManager.AppSettings["UpdateUrl"] ?? "ftp://203.0.113.10/ua/ver.xml");
            // Writes the updater embedded in the resources to the temp folder, replacing any
            // existing file there, before it is started.
            File.WriteAllBytes(tempFolder + "/Updater.exe", Resources.Updater);

            // The updater receives three quoted arguments: the version file's address, this
            // assembly's version and the path of FVC.exe in the current directory.
            var p = new Process
            {
                StartInfo =
                {
                    // A full path: Mono does not look for the file in WorkingDirectory.
                    FileName = Path.Combine(tempFolder, "Updater.exe"),
                    WorkingDirectory = tempFolder,
                    Arguments = $"\"{updateUrl}\"  \"{Assembly.GetExecutingAssembly().GetName().Version}\"  \"{Directory.GetCurrentDirectory() + "/FVC.exe"}\""
                }
            };

            // Start does not wait for the updater, and any exception in this method is caught and
            // ignored, so startup continues to the start form.
            p.Start();
        }
        catch (Exception exc) { }

    }
}

public class WizardPages : TabControl
{
    /// <summary>
    /// In design mode the message goes to the base class, so the tabs stay visible in the designer.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        // Hide tabs by trapping the TCM_ADJUSTRECT message
        if (m.Msg == 0x1328 && !DesignMode)
            m.Result = (IntPtr)1;
        else
            base.WndProc(ref m);
    }
}

/// <summary>
/// Every name has an explicit integer value, so reordering the list keeps each value, and a cast
/// from int maps by these numbers.
/// </summary>
public enum formType
{
    AnalogIO = 0,
    AnalogIO3 = 1,
    DigitalIO = 2,
    DigitalIO3 = 3,
    Params = 4,
    PidControl = 5,
    PidControl3 = 6,
    RemoteControl = 7,
    RemoteControl3 = 8,
    ScalarControl = 9,
    Task = 10,
    Task3 = 11,
    Fire3 = 12,
    Sleep3 = 13,
    QM1 = 14,
    QM2 = 15,
    QM3 = 16,
    QM13 = 17,
    QM23 = 18,
    QM33 = 19,
    PLK = 20,
    PLK3 = 21,
    Changes = 22,
    Work = 23
}
