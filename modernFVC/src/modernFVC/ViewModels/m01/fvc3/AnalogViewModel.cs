/*
 * Reads and writes the M01 AI/AO settings page and polls the present values of the analog outputs
 * while the page is shown. The constructor builds the two AI scaling lines and whichever output
 * groups the device map has. ReadData and WriteData both move the same settings list through a
 * feeder. Both stop the poller before they start and restart it when they finish. UpdateTick runs
 * on that poller and reads only the outputs' actual-value elements, then refreshes what the
 * outputs display. Showing the page reloads everything from the values the project holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Xml;
using Configurator;
using modernFVC.Views;
using modernFVC.Views.m01;

namespace modernFVC.ViewModels.m01.fvc3
{
    /// <summary>
    /// AI/AO page of the M01 drives: the scaling lines of AI1 (5.50–5.53) and AI2 (5.55–5.58), the
    /// analog output groups (6.00–6.04, 6.10–6.14) and, while shown, their present values.
    /// </summary>
    public class AnalogViewModel : BaseViewModel
    {
        /// <summary>
        /// Device map used to build the lines and to open a feeder for each read, write and update
        /// tick.
        /// </summary>
        private readonly Device cfg;

        public AISettingsM01 AI1Line { get; }
        public AISettingsM01 AI2Line { get; }

        /// <summary>Only the output groups present in the device map.</summary>
        public ObservableCollection<AnalogOutputM01> AnalogOutputs { get; } = new ObservableCollection<AnalogOutputM01>();

        public AnalogViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            Title = "AI/AO";
            AI1Line = AISettingsM01.Create1(cfg);
            AI2Line = AISettingsM01.Create2(cfg);
            // A factory that finds no group in the device map gives null, so AnalogOutputs holds
            // zero, one or two groups.
            foreach (var output in new[] { AnalogOutputM01.CreateMain(cfg), AnalogOutputM01.CreateExpansion(cfg) })
                if (output != null) AnalogOutputs.Add(output);
            // While the updater runs, the present values are polled once a second.
            UpdateTime = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Fixed order: AI1 first, then AI2, then each output group's settings elements.
        /// </summary>
        private XmlElement[] SettingsElements()
        {
            var list = new List<XmlElement>();
            list.AddRange(AI1Line.GetAllXmlElements());
            list.AddRange(AI2Line.GetAllXmlElements());
            foreach (var output in AnalogOutputs) list.AddRange(output.GetSettingsElements());
            return list.ToArray();
        }

        /// <summary>Shows the values the project holds.</summary>
        private void ReloadFromProject()
        {
            AI1Line.Deserialize();
            AI2Line.Deserialize();
            foreach (var output in AnalogOutputs)
            {
                output.Deserialize("read");
                output.RefreshActualValue("read");
            }
        }

        protected override void VisibleChanged(bool visible)
        {
            // Project values are reloaded on every show, before the base class handles the change.
            if (visible) ReloadFromProject();
            base.VisibleChanged(visible);
        }

        /// <summary>Reads the present values of the outputs.</summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            var values = new List<XmlElement>();
            foreach (var output in AnalogOutputs)
                if (output.ActualValueEl != null) values.Add(output.ActualValueEl);
            // With no output group there is nothing to poll, and the tick counts as failed.
            if (values.Count == 0) return false;

            var feeder = cfg.OpenFeeder(null, true);
            if (feeder == null) return false;
            try
            {
                token.ThrowIfCancellationRequested();
                // If the read fails, the displayed present values stay as they were.
                if (!feeder.ReadXmlData(values.ToArray(), token)) return false;
                foreach (var output in AnalogOutputs) output.RefreshActualValue("read");
                return true;
            }
            catch (Exception)
            {
                // Any exception, cancellation included, only marks the tick as failed. The finally
                // block still releases the feeder.
                return false;
            }
            finally
            {
                feeder.Uninit();
            }
        }

        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            // Polling stops during the read. It starts again at the end, even after an error or
            // when no feeder opens.
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeeder();
            if (feeder != null)
            {
                try
                {
                    // The flag is true only for setup 1. The page is reloaded only after a read
                    // that does not throw.
                    feeder.ReadXmlData(SettingsElements(), progress, setupNumber == SetupN.Setup1, token);
                    ReloadFromProject();
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    feeder.Uninit();
                }
            }
            UpdaterStart(UpdateTime);
        }

        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            UpdaterStop();
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeeder();
            if (feeder != null)
            {
                try
                {
                    // Nothing is written while the drive runs.
                    if (DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    {
                        // The early return skips the restart at the end, so the updater restarts
                        // here. The finally block still calls Uninit.
                        UpdaterStart(UpdateTime);
                        return;
                    }
                    // Page values are serialized into the XML elements before the settings list is
                    // written.
                    AI1Line.Serialize();
                    AI2Line.Serialize();
                    foreach (var output in AnalogOutputs) output.Serialize("read");
                    feeder.WriteXmlData(SettingsElements(), progress, setupNumber == SetupN.Setup1, token);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    feeder.Uninit();
                }
            }
            UpdaterStart(UpdateTime);
        }
    }
}
