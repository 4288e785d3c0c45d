/*
 * Offers three commands, each writing a fixed 16-bit word to one device register. Each write opens
 * its own feeder and releases it afterwards. The periodic tick makes no device traffic and only
 * reports success, so the 2-second timer polls nothing.
 */
using Configurator;
using modernFVC.Models;
using System.Threading;
using modernFVC.Views;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using System.Windows.Input;
using System;


namespace modernFVC.ViewModels.VFD1
{
    public class AdaptationViewModel : BaseViewModel
    {
        private Device cfg;
        private ICommand command1;
        private ICommand command2;

        public AdaptationViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;

            timer.Interval = TimeSpan.FromMilliseconds(2000);

            Title = "Автоподстройка";
            // The three command words differ only in their low byte.
            Command1 = new ActionCommand(obj => WriteCommandWord(0x0101), true);
            Command2 = new ActionCommand(obj => WriteCommandWord(0x0102), true);
            Command3 = new ActionCommand(obj => WriteCommandWord(0x0103), true);
        }




        public ICommand Command1
        {
            get => command1;
            private set
            {
                if (Equals(command1, value))
                    return;
                command1 = value;
                OnPropertyChanged();
            }
        }

        public ICommand Command2
        {
            get => command2;
            private set
            {
                if (Equals(command2, value))
                    return;
                command2 = value;
                OnPropertyChanged();
            }
        }

        public ICommand Command3 { get; private set; }

        /// <summary>
        /// If the feeder cannot be opened, the method returns silently with no message. A failed
        /// write is shown in a message box, and Uninit still runs after both success and a caught
        /// error, so the connection is released either way. A null feeder means nothing is written.
        /// </summary>
        private void WriteCommandWord(ushort value)
        {
            var df = cfg.OpenFeeder(null, false, false);
            if (df.IsError)
                return;
            DataFeeder feeder = df.Data;
            if (feeder != null)
            {
                try
                {
                    feeder.WriteUInt16(0x2001, value);
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }

                feeder.Uninit();
            }
        }

        /// <summary>
        /// Always reports the tick as complete without touching the device.
        /// </summary>
        protected override bool UpdateTick(CancellationToken token)
        {
            return true;
        }
    }
}
