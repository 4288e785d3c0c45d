// Test support (ours): runs the program's forms on the test thread, answers its message boxes and
// fills its dialogs, and reaches the forms' designer fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Configurator;
using TestSupport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinForms.Tests
{
    internal static class Ui
    {
        /// <summary>Texts of the message boxes answered so far.</summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Runs the action while message boxes are answered with answer and other modal dialogs are
        /// handed to onDialog (once each), then lets queued events run.
        /// </summary>
        public static void Run(Action action, DialogResult answer = DialogResult.Yes, Action<Form> onDialog = null)
        {
            var handled = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        Messages.Add(Get<string>(f, "msgbox_text"));
                        f.DialogResult = answer;
                    }
                    else if (onDialog != null && f.Modal && handled.Add(f))
                        f.BeginInvoke(onDialog, f); // not inside the tick: Mono holds the timer while its tick runs
                }
            };
            timer.Start();
            try
            {
                action();
                Pump();
            }
            finally
            {
                timer.Dispose();
            }
        }

        /// <summary>Lets queued window events (Shown, timers, invokes) run for a while.</summary>
        public static void Pump(int ms = 300)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static T Get<T>(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static object Call(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

        public static void Click(object form, string button, DialogResult answer = DialogResult.Yes)
        {
            var item = Get<object>(form, button);
            Run(() =>
            {
                if (item is ToolStripItem t) t.PerformClick();
                else ((Button)item).PerformClick();
            }, answer);
        }
    }

    /// <summary>One stand-in drive (address 1) for all the tests.</summary>
    [CollectionDefinition("drive")]
    public class DriveCollection : ICollectionFixture<DriveFixture>
    {
    }

    public class DriveFixture : IDisposable
    {
        public readonly StandInDrive Drive = new StandInDrive();

        public void Dispose() => Drive.Dispose();
    }

    /// <summary>
    /// Each test starts the program's main window on a fresh project: one ПЧВ3 device at address 1
    /// on the stand-in's line, its settings from the template.
    /// </summary>
    [Collection("drive")]
    public abstract class ProgramTest : IDisposable
    {
        protected readonly StandInDrive Drive;
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "fvc-" + Guid.NewGuid().ToString("N"));
        protected readonly string ProjectFile;
        protected frmStart Start;
        protected Config Cfg;

        protected ProgramTest(DriveFixture fixture)
        {
            Drive = fixture.Drive;
            Directory.CreateDirectory(Dir);
            ProjectFile = Path.Combine(Dir, "project.xml");
            File.WriteAllText(ProjectFile, "<root><devices><port name=\"" + Drive.PortName +
                "\" baud=\"9600\" parity=\"0\" databits=\"8\" stopbits=\"1\"><device type=\"ПЧВ3\" address=\"1\" timeout=\"300\" /></port></devices></root>");
            Ui.Messages.Clear();
            Start = new frmStart(ProjectFile);
            Cfg = Program.ports[0].devices[0];
        }

        /// <summary>Opens the device's form of this type through the main window, as a double click does.</summary>
        protected T Open<T>(formType type) where T : BaseForm
        {
            T form = null;
            Ui.Run(() => form = (T)frmStart.OpenForm(Cfg, type));
            return form;
        }

        public void Dispose()
        {
            foreach (var p in Program.ports) p.CloseAllForms();
            Start.Dispose();
            Directory.Delete(Dir, true);
        }
    }
}
