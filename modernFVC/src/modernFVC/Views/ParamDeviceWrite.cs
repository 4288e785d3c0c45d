/*
 * Sends one edited parameter element to a connected drive through a serial feeder and tells the
 * caller whether the edit may stand. Send returns true without sending in two cases: for a mobile
 * drive, or when ParamWrite.ShouldWrite declines. It returns false only after showing an error
 * dialog, for no link, a running drive, a refused value or an exception. Every return after the
 * feeder opens passes through Uninit.
 */
using System;
using System.Windows;
using Configurator;
using modernFVC.Views.m01;
using FvcLcpLib;

namespace modernFVC.Views
{
    public static class ParamDeviceWrite
    {
        public static bool Send(Device dev, System.Xml.XmlElement item, string setupTag, bool twoSetups, bool linked)
        {
            // A Wi-Fi drive (isMobile) has no serial link: its edits are sent by the page's Write.
            if (dev != null && dev.isMobile)
            {
                return true;
            }
            // hasDevice guards the port access on the next line; with no device or no port,
            // isOffline is true without touching dev.port.
            var hasDevice = dev != null && dev.port != null;
            var isOffline = !hasDevice || dev.port.isOffline;
            if (!ParamWrite.ShouldWrite(hasDevice, isOffline))
            {
                return true;
            }

            var feeder = dev.OpenFeeder(null, false);
            if (feeder == null)
            {
                MessageWindow.Show("Нет связи с прибором. Значение не записано.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            try
            {
                // The running check comes before any write, so a running drive gets nothing
                // written and the caller sees false.
                if (DeviceHelper.CheckIfRunning(dev, feeder))
                {
                    MessageWindow.Show("Привод работает. Запись невозможна.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // The token comes from a new source kept nowhere else, so nothing outside this
                // method can cancel the write.
                var cancellationToken = new System.Threading.CancellationTokenSource().Token;
                // FromFirstSetup turns twoSetups, linked and setupTag into the flag passed as the
                // last argument of WriteXmlData.
                var writeFirstSetup = ParamWrite.FromFirstSetup(twoSetups, linked, setupTag);

                // Only the single item element is written, with whatever attribute values it holds
                // at this moment.
                if (!feeder.WriteXmlData(new[] { item }, cancellationToken, null, writeFirstSetup))
                {
                    MessageWindow.Show("Прибор не принял значение.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            catch(Exception ex)
            {
                MessageWindow.Show("Значение не записано: " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            finally
            {
                // Runs on each exit after a successful open, including the early returns inside
                // the try.
                feeder.Uninit();
            }

            return true;
        }
    }
}
