/*
 * Gives the auto-tuning page three commands, each writing a fixed 16-bit word to device register
 * 0x2001 through a short-lived feeder; its periodic update never talks to the device.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels.m01;
using modernFVC.Views;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using LineSeries = OxyPlot.Series.LineSeries;
using modernFVC.Views.m01;

namespace modernFVC.ViewModels.VFD1
{
    public class AdaptationViewModel : BaseViewModel
    {
        Device cfg;

        public AdaptationViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            // Sets a 2000 ms tick for the base updater, although UpdateTick does no device work.
            this.timer.Interval = TimeSpan.FromMilliseconds(2000);
            Title = "Автоподстройка";

            // The three commands differ only in the word they pass to WriteCommandWord: 0x0101,
            // 0x0102 or 0x0103.
            Command1 = new ActionCommand(param =>
            {
                WriteCommandWord(0x0101);
            }, true);
            Command2 = new ActionCommand(param =>
            {
                WriteCommandWord(0x0102);
            }, true);
            Command3 = new ActionCommand(param =>
            {
                WriteCommandWord(0x0103);
            }, true);
        }

        #region Props

        private ICommand command1;

        public ICommand Command1
        {
            get { return command1; }
            private set
            {
                if (Equals(command1, value))
                {
                    return;
                }

                command1 = value;
                OnPropertyChanged(nameof(Command1));
            }
        }

        private ICommand command2;

        public ICommand Command2
        {
            get { return command2; }
            private set
            {
                if (Equals(command2, value))
                {
                    return;
                }

                command2 = value;
                OnPropertyChanged(nameof(Command2));
            }
        }

        public ICommand Command3 { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Opens a feeder for a single write. A null feeder ends the call with no message, and a
        /// failed write is shown in a message box instead of reaching the command.
        /// </summary>
        private void WriteCommandWord(UInt16 value)
        {
            var feeder = this.cfg.OpenFeeder(null, false);
            if (feeder == null)
            {
                return;
            }
            using (feeder)
            {
                try
                {
                    // The target register is fixed at 0x2001 for every command.
                    feeder.WriteUInt16(0x2001, value);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Uninit runs in finally, so the connection is released whether or not the
                    // write throws, and before using disposes the feeder.
                    feeder.Uninit();
                }
            }
        }

        protected override bool UpdateTick(CancellationToken token)
        {
            // Returns true without touching the device.
            return true;
        }
        #endregion
    }
}
