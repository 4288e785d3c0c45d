/*
 * Serves as the WPF entry point. It records a single command-line argument as the file path, loads
 * settings from a JSON file in the temp directory, shows a splash image for about two seconds and
 * then runs the application. Settings are saved again when the application exits. GetLastWindow
 * returns the active window as an IBlurEffected. The download handler launches the downloaded file
 * and ends the process.
 */
using modernFVC.Common;
using modernFVC.UISettings;
using modernFVC.View;
using Jalmenex.Vbus;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using log4net;
using System.Reflection;
using Unme.Common;
using System.Windows;
using Updater;
namespace modernFVC
{
	public partial class App
	{
		public static string projectFileName = null;
		/// <summary>
		/// Set only when exactly one argument is passed; with zero or several arguments it stays
		/// null.
		/// </summary>
		public static string filePath = null;
		
		public static List<Configurator.Device> devices = new List<Configurator.Device>();

		/// <summary>
		/// Loaded in Main before the App exists and saved in OnExit, so values changed during a
		/// session are written back to the same temp-directory file.
		/// </summary>
		public static readonly ISettingsManager SettingsManager = new SettingsManager(
			Path.Combine(Path.GetTempPath(), "fvc.settings.json")
		);
		
		[STAThread]
		public static void Main(string[] args) 
		{
				Analytics.Analytics.Init();

				if (args.Length == 1)
				{
					filePath = args[0];
				}

				SettingsManager.LoadSettings();
				
				// Создание Spash Screen
				SplashScreen splashScreen = new SplashScreen("Resources/JALMENEX.png");
				splashScreen.Show(true);
				splashScreen.Close(TimeSpan.FromMilliseconds(2000));
				// Close starts a 2000 ms fade, and this wait blocks the main thread for the same
				// 2000 ms, so the App is built only after the splash has faded.
				System.Threading.Tasks.Task.Delay(2000).Wait();
				
				var application = new App();
				application.InitializeComponent();
				application.Run();
		}
		public static IBlurEffected GetLastWindow()
		{
			// Yields null when no window is active or the active one does not implement
			// IBlurEffected; SingleOrDefault throws if more than one window reports IsActive.
			return Application.Current.Windows
				.OfType<Window>().SingleOrDefault(x => x.IsActive) as IBlurEffected;
		}
		protected override void OnExit(ExitEventArgs e)
		{
			base.OnExit(e);
			SettingsManager.SaveSettings();
		}

		// Метод для проверки и установке новой версии программы
		private static void UpdaterStart()
		{
			try
			{
				var updater = new Updater.Updater("https://updates.example/MobileSoft/U_FVC/ru/ver.xml",
				Assembly.GetExecutingAssembly().GetName().Version, false);
				updater.CheckUpdate();
				updater.DownloadComplete += Updater_DownloadComplete;
			}
			catch (Exception)
			{
				
			}
		}

		private static void Updater_DownloadComplete(object sender, DownloadCompleteArgs e)
		{
			try
			{
				Process.Start(e.filePath);
			}
			catch (Exception e1)
			{
				Console.WriteLine(e1);
			}
			// Exits whether or not the downloaded file could be started; a failure is only written
			// to the console.
			Environment.Exit(0);
		}
 }
}
