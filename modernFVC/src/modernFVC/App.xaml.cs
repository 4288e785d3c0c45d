/*
 * Sets up the program's start and end: error catching, optional diagnostics, saved settings, the
 * splash screen, an update check, and the WPF application itself. Main runs these steps in a fixed
 * order before the message loop starts. Unexpected exceptions from the window, background threads
 * and unobserved tasks all go to Write. Write adds the program version, the system name and the
 * connected devices to each crash report. Settings are loaded once at start and saved on normal
 * exit or just before the process ends for an update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using Configurator;
using Updater;
using modernFVC;
using modernFVC.Common;
using modernFVC.UISettings;

namespace modernFVC
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string projectFileName;
        /// <summary>
        /// Set in Main when the program is started with exactly one command-line argument.
        /// </summary>
        public static string filePath;

        /// <summary>
        /// Kept in the user's temp folder. Loaded in Main and saved both in OnExit and before the
        /// update handler ends the process.
        /// </summary>
        public static readonly ISettingsManager SettingsManager =
            new SettingsManager(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fvc.settings.json"));

        /// <summary>
        /// Shared device list; Write reads it to add one line per device to every crash report.
        /// </summary>
        public static List<Device> devices = new List<Device>();

        /// <summary>
        /// Set per thread while the journal is being written. If writing the journal throws, that
        /// exception raises FirstChanceException again on the same thread, and this flag stops the
        /// handler from recursing. Other threads are not blocked.
        /// </summary>
        [ThreadStatic] private static bool writingJournal;

        private static void StartDiagnosticsIfAsked()
        {
            try
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                // Diagnostics stay off unless a marker file named diag.on sits beside the
                // executable.
                if (!System.IO.File.Exists(System.IO.Path.Combine(folder, "diag.on"))) return;

                string journal = System.IO.Path.Combine(folder, "errors.log");
                // First-chance events fire for every thrown exception, including ones caught
                // later, so the journal also records errors that the program handles itself.
                AppDomain.CurrentDomain.FirstChanceException += (sender, e) =>
                {
                    if (writingJournal) return;
                    writingJournal = true;
                    try
                    {
                        var text = new System.Text.StringBuilder();
                        text.AppendLine("=== " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
                            + "  " + e.Exception.GetType().FullName);
                        text.AppendLine(e.Exception.Message);
                        text.AppendLine(e.Exception.StackTrace);
                        System.IO.File.AppendAllText(journal, text.ToString(), System.Text.Encoding.UTF8);
                    }
                    catch { }
                    finally { writingJournal = false; }
                };
            }
            catch { }
        }


        [STAThread]
        public static void Main(string[] args)
        {
            // Runs first, so exceptions from the later startup steps are caught too.
            CatchErrors();

            Analytics.Analytics.Init();

            StartDiagnosticsIfAsked();

            if (args.Length == 1)
            {
                filePath = args[0];
            }
            
            SettingsManager.LoadSettings();
                     
            SplashScreen splashScreen = new SplashScreen("Resources/JalmenexSplash.png");
            splashScreen.Show(true);
            // Starts a two-second fade-out of the splash. The wait after UpdaterStart keeps
            // startup paused for about as long.
            splashScreen.Close(TimeSpan.FromMilliseconds(2000));

            UpdaterStart();
            Task.Delay(2000).Wait();

            var app = new App();
            // Set before Run so message boxes raised from other threads are marshalled to this
            // application's dispatcher.
            DataFeeder.MessageBox = new Views.MessageBoxCross(new ViewModels.UiThread(app.Dispatcher));
            app.DispatcherUnhandledException += (sender, e) =>
            {
                Write("окно программы", e.Exception, true);
                // Marking the exception handled keeps the application running after the error is
                // reported and shown.
                e.Handled = true;
            };
            app.InitializeComponent();
            app.Run();

        }

        /// <summary>
        /// Ловит ошибки, о которых никто не сообщил. Такие молчат, и пользователь думает,
        /// что программа работает.
        /// </summary>
        private static void CatchErrors()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                Write("фоновый поток", e.ExceptionObject as Exception, false);
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                Write("фоновая задача", e.Exception, false);
                e.SetObserved();
            };
        }

        /// <summary>Название системы: Windows 10 или 11, с номером сборки.</summary>
        private static string SystemName()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    if (key == null) return Environment.OSVersion.VersionString;

                    string name = key.GetValue("ProductName") as string;
                    string build = key.GetValue("CurrentBuild") as string;
                    string version = key.GetValue("DisplayVersion") as string;

                    // На Windows 11 по записи ключа написано "Windows 10" - так исторически сложилось.
                    if (int.TryParse(build, out int номер) && номер >= 22000 && !string.IsNullOrEmpty(name) && name.Contains("10"))
                        name = name.Replace("10", "11");

                    return $"{name} {version} (сборка {build}), {(Environment.Is64BitOperatingSystem ? "64-разрядная" : "32-разрядная")}";
                }
            }
            catch { return Environment.OSVersion.VersionString; }
        }

        /// <summary>
        /// Only failures from the window pass show as true; reports from background threads and
        /// tasks are written silently.
        /// </summary>
        internal static void Write(string gde, Exception error, bool show)
        {
            try
            {
                var extra = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Версия",
                        Assembly.GetExecutingAssembly().GetName().Version.ToString()),
                    new KeyValuePair<string, string>("Система", SystemName()),
                    new KeyValuePair<string, string>("Приборов", devices.Count.ToString())
                };
                foreach (var d in devices)
                    extra.Add(new KeyValuePair<string, string>("Прибор",
                        $"{d.DevicetypeString}, адрес {d.address}{(d.port != null ? ", " + d.port.portname : string.Empty)}"));

                // The value returned by CrashLog.Write is passed to UserMessage to build the text
                // shown to the user.
                string file = Configurator.CrashLog.Write(null,
                    Configurator.CrashLog.Format(gde, error, DateTime.Now, extra));

                // Пользователю показываем короткое, человеческое сообщение.
                if (show)
                    Views.MessageWindow.Show(Configurator.CrashLog.UserMessage(file), "Ошибка");
            }
            catch { }
        }

        public static IBlurEffected GetLastWindow()
        {
            // Returns null when no window is active or the active window does not implement
            // IBlurEffected.
            return Current.Windows.OfType<Window>()
                .FirstOrDefault(x => x.IsActive) as IBlurEffected;
        }

        protected override void OnExit(ExitEventArgs e)
        {

            base.OnExit(e);


            SettingsManager.SaveSettings();


        }

        private static void UpdaterStart()
        {
            try
            {
                // The version file's address is the setting UpdateUrl (FVC.exe.config), this one by default.
                var updater = new Updater.Updater(System.Configuration.ConfigurationManager.AppSettings["UpdateUrl"] ?? @"https://updates.example/U_FVC/ru/ver.xml",Assembly.GetExecutingAssembly().GetName().Version, false);
                updater.DownloadComplete += Updater_DownloadComplete;
                updater.CheckUpdate();


            }
            catch (Exception ex)
            {
                // Update-check failures are only printed, and startup continues without an update.
                Console.WriteLine(ex);
            }
        }

        private static void Updater_DownloadComplete(object sender, DownloadCompleteArgs e)
        {
            try
            {
                Process.Start(e.filePath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            // Each step has its own try, so a failure to launch the downloaded file does not stop
            // the settings from being saved.
            try
            {
                SettingsManager.SaveSettings();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            // Environment.Exit ends the process without going through OnExit, which is why the
            // settings are saved explicitly above.
            Environment.Exit(0);
        }
    }
}
