/*
 * Runs the parameter read and write for a device through a modal progress window. Each method
 * first uses the device type to decide whether all setups take part or only setup 1. It then opens
 * ProgressWindow over the active window, using the blur-aware ShowDialog when that window
 * implements IBlurEffected. Write first opens a data feeder to check whether the drive is running,
 * and releases it before the window opens. Read skips that check and instead wraps the dialog in a
 * Sentry transaction with one child span.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml;
using Configurator;
using modernFVC.Views;
using modernFVC.Views.m01;
using Jalmenex.Base;
using Sentry;
using MessageBox = System.Windows.MessageBox;

namespace modernFVC.Common
{
    public class RsOperations : Common.IOperations
    {
        /// <summary>
        /// The call blocks until the user closes the progress window, because ShowDialog is modal.
        /// </summary>
        public void Read(Device dev, System.Xml.XmlElement[] listElements)
        {
            var transaction =
                SentrySdk.StartTransaction("RsOperations", "Read");

            // The span and transaction are finished only after the modal dialog returns, so their
            // duration covers the whole read session, including time the window stays open.
            var readSpan = transaction.StartChild("read");
            bool allSetups = false;
            // The types with one setup are given false: only setup 1 is read and written.
            // Every other type gets true.
            switch (dev.DeviceType)
            {
                case DeviceType.PR100:
                case DeviceType.PR200:
                case DeviceType.PR200_11:
                case DeviceType.fvc_m01:
                case DeviceType.fvc3_m01:
                case DeviceType.fvc0_m01:
                case DeviceType.VFD1_m01:
                    allSetups = false;
                    break;
                default:
                    allSetups = true;
                    break;
            }

            // The owner is the single active window. SingleOrDefault gives null when no window is
            // active and throws when more than one reports IsActive.
            var dialog = new ProgressWindow("Считывание параметров", allSetups, dev, listElements, isRead: true,
                new System.Threading.CancellationTokenSource())
            {
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
            };
            // The pattern check makes the cast safe. With a null owner it is false, so the plain
            // ShowDialog is used.
            if (dialog.Owner is IBlurEffected)
            {
                dialog.ShowDialog((IBlurEffected)dialog.Owner);
            }
            else
            {
                dialog.ShowDialog();
            }

            readSpan.Finish();

            transaction.Finish();
        }

        /// <summary>
        /// Returns without any message when dev is null or when OpenFeeder yields no feeder.
        /// </summary>
        public void Write(Device dev, System.Xml.XmlElement[] listElements)
        {
            if (dev == null) return;
            DataFeeder feeder = dev.OpenFeeder();
            if (feeder == null)
                return;
            if (feeder != null)
            {
                try
                {
                    // The write is refused while the drive runs. If the check itself throws, the
                    // error is shown and the write is refused.
                    if (DeviceHelper.CheckIfRunning(dev, feeder))
                    {
                        MessageWindow.Show("Привод работает. Запись невозможна.", "Ошибка", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        feeder.Uninit();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    feeder.Uninit();
                    return;
                }

                // The feeder is released on every path before the progress window opens, so it is
                // not held open while the window runs.
                feeder.Uninit();
            }


            // The device-type rule matches the one in Read. A type added to one list must be added
            // to the other, or read and write would cover different setups.
            bool allSetups = false;
            switch (dev.DeviceType)
            {
                case DeviceType.PR100:
                case DeviceType.PR200:
                case DeviceType.PR200_11:
                case DeviceType.fvc_m01:
                case DeviceType.fvc3_m01:
                case DeviceType.fvc0_m01:
                case DeviceType.VFD1_m01:
                    allSetups = false;
                    break;
                default:
                    allSetups = true;
                    break;
            }

            var dialog = new ProgressWindow("Запись параметров", allSetups, dev, listElements, isRead: false,
                new System.Threading.CancellationTokenSource())
            {
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
            };
            if (dialog.Owner is IBlurEffected)
            {
                dialog.ShowDialog((IBlurEffected)dialog.Owner);
            }
            else
            {
                dialog.ShowDialog();
            }
        }
    }
}
