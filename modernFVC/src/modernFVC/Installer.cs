/*
 * Installer class that launches FVC.exe from the directory holding this assembly once an
 * installation commits.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Reflection;

namespace modernFVC
{
    /// <summary>
    /// Marks the class so that installer tooling, such as installutil and setup custom actions,
    /// runs it.
    /// </summary>
    [RunInstaller(true)]
    
    public class Installer : System.Configuration.Install.Installer
    {
        private IContainer components;

        public Installer()
        {
            InitializeComponent();
        }

        
        public override void Commit(System.Collections.IDictionary savedState)
        {
            // Вызываем родительский метод
            base.Commit(savedState);

            
            // The installed assembly's own location gives the folder used as the working directory
            // of the new process.
            string location = Assembly.GetExecutingAssembly().Location;
            string dir = System.IO.Path.GetDirectoryName(location);

            Process.Start(new ProcessStartInfo()
            {
                FileName = "FVC.exe",
                WorkingDirectory = dir,
           
                
            });
        }

        /// <summary>
        /// Releases the component container created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
