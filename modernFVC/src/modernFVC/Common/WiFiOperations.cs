/*
 * Reads and writes drive parameters over a Wi-Fi link and keeps the device's settings document in
 * step with the drive's two setup documents. Both operations first ensure a connection and then
 * run the transfer inside a modal progress dialog that can be cancelled. Read pulls the parameters
 * and copies them into the settings. Write refuses unless the drive reports state EO. It then
 * copies the settings into both setups, writes them, reads them back and refreshes the settings
 * from the result.
 */
using Configurator;
using FvcLcpLib;
using FvcLcpLib.Common;
using modernFVC.Views;
using SimpleWifi;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace modernFVC.Common
{
    public class WiFiOperations : IOperations
    {
        public void Read(Device dev, XmlElement[] listElements)
        {
            var fvc = dev?.McFvc;
            try
            {
                // A null device leaves fvc null, so CheckConnection throws and the catch below
                // shows that error instead of continuing.
                if (!CheckConnection(fvc, dev))
                    return;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                MessageWindow.Show(ex.Message);
                return;
            }
            // The same source goes to the progress window and, as its token, to the read, so
            // cancelling the dialog can stop the transfer.
            var cts = new CancellationTokenSource();
            // The dialog's owner is the single active window, or null if none is active.
            // SingleOrDefault throws if several windows are active at once.
            new ProgressWindow("Считывание параметров", 0, 100, async pw =>
            {
                try
                {
                    await fvc.ReadParams(cts.Token, new Progress<int>(i => pw.Value = i));
                    ChangeValuesInConfig(fvc.Setup1, fvc.Setup2, dev?.settings);
                }
                catch (OperationCanceledException)
                {
                    MessageWindow.Show("Процесс отменён!");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    MessageWindow.Show(ex.Message);
                }
            }, cts) { Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive) }.ShowDialog();
        }

        public void Write(Device dev, XmlElement[] listElements)
        {
            var fvc = dev?.McFvc;
            try
            {
                if (!CheckConnection(fvc, dev))
                    return;
            }
            catch (OperationCanceledException)
            {
                MessageWindow.Show("Процесс отменён!");
                return;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                MessageWindow.Show(ex.Message);
                return;
            }
            // Writing is allowed only while the drive reports state EO. Any other state shows an
            // error dialog and stops before anything is sent.
            if (dev?.McFvc?.state != State.EO)
            {
                MessageWindow.Show("Привод работает. Запись невозможна.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            var cts = new CancellationTokenSource();
            new ProgressWindow("Запись параметров", 0, 100, async pw =>
            {
                try
                {
                    // The setups must hold the settings' values before WriteParams sends them.
                    ChangeValuesFromConfig(fvc.Setup1, fvc.Setup2, dev.settings);
                    // Write progress is halved so it fills the first half of the bar. For example,
                    // i = 100 gives 50.
                    await fvc.WriteParams(cts.Token, new Progress<int>(i => pw.Value = i / 2d), fvc.Setup1, fvc.Setup2);
                    // The bar's value is captured after the write, so the verifying read continues
                    // from there. With 50 captured and i = 40, the bar shows 70.
                    var lastProgress = pw.Value;
                    await fvc.ReadParams(cts.Token, new Progress<int>(i => pw.Value = lastProgress + i / 2d));
                    ChangeValuesInConfig(fvc.Setup1, fvc.Setup2, dev.settings);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    MessageWindow.Show(ex.Message);
                }
            }, cts) { Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive) }.ShowDialog();
        }

        /// <summary>
        /// If the link is down, a reconnect is attempted with the device's AP name and password,
        /// and its result decides whether to proceed.
        /// </summary>
        private bool CheckConnection(IFVC fvc, Device cfg)
        {
            if (!fvc.isConnect)
                return AddDeviceWindow.CheckConnection(fvc, new Wifi(), cfg.ApName, cfg.Password, false);

            return fvc.isConnect;
        }
        /// <summary>
        /// The first pass copies each setup2 value into the matching setup1 parameter's write1
        /// attribute. The second pass fills every nested settings item's read and read1 from that
        /// setup1 parameter's write and write1.
        /// </summary>
        private XmlDocument ChangeValuesInConfig(XDocument setup1, XDocument setup2, XmlDocument doc)
        {
            foreach (var group in setup1.Root.Elements())
                foreach (var param in group.Elements())
                {
                    var setup2Params = XmlConfig.GetParams(XmlConfig.GetParamNumber(param), setup2);
                    // The match needs the same parameter number and the same array index. If no
                    // index matches, the first setup2 parameter with that number is used.
                    var setup2Param = setup2Params.FirstOrDefault(x => XmlConfig.GetIndexOfArray(x) == XmlConfig.GetIndexOfArray(param));
                    if (setup2Param == null)
                        setup2Param = setup2Params.FirstOrDefault();
                    if (setup2Param != null)
                        param.SetAttributeValue("write1", XmlConfig.GetParamValue(setup2Param));
                }
            foreach (var item in doc.SelectNodes("root/item"))
            {
                foreach (var el in ((XmlElement)item).SelectNodes("item"))
                {
                    var number = ((XmlElement)el).GetAttribute("number");
                    var regidx = ((XmlElement)el).GetAttribute("regidx");
                    var param1 = XmlConfig.GetParams(number, setup1).FirstOrDefault(x => XmlConfig.GetIndexOfArray(x) == regidx);
                    ((XmlElement)el).SetAttribute("read", param1?.Attribute("write")?.Value);
                    ((XmlElement)el).SetAttribute("read1", param1?.Attribute("write1")?.Value);
                }
            }
            return doc;
        }
        /// <summary>
        /// This is the reverse of ChangeValuesInConfig. Each settings item's read goes to setup1's
        /// write and read1 goes to setup2's write, matched by number and regidx.
        /// </summary>
        private void ChangeValuesFromConfig(XDocument setup1, XDocument setup2, XmlDocument doc)
        {
            foreach (var item in doc.SelectNodes("root/item"))
            {
                foreach (var el in ((XmlElement)item).SelectNodes("item"))
                {
                    var number = ((XmlElement)el).GetAttribute("number");
                    var regidx = ((XmlElement)el).GetAttribute("regidx");
                    var param1 = XmlConfig.GetParams(number, setup1).FirstOrDefault(x => XmlConfig.GetIndexOfArray(x) == regidx);
                    var param2 = XmlConfig.GetParams(number, setup2).FirstOrDefault(x => XmlConfig.GetIndexOfArray(x) == regidx);
                    param1?.SetAttributeValue("write", ((XmlElement)el).GetAttribute("read"));
                    // Items with no setup2 counterpart update only setup1.
                    if (param2 == null) continue;
                    param2.SetAttributeValue("write", ((XmlElement)el).GetAttribute("read1"));
                }
            }
        }
    }
}
