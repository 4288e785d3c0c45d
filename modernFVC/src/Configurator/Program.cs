/*
 * Keeps one device connection's address, timeout and port, up to 24 open forms, and an XML
 * settings file stored next to the project file. Callers get a DataFeeder from OpenFeeder or
 * OpenFeederEnableEeprom, which return null when the port is offline or setup fails, and hand it
 * back to CloseFeeder. CloseAllForms matches forms to frmStart.frmtabs tabs by text.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace Configurator
{
    public class Config
    {
        public int address;
        public int timeout;
        public bool version3;
        public Port port;
        public System.Xml.XmlElement xml;
        /// <summary>
        /// Fixed at 24 slots; empty slots stay null and CloseAllForms skips them.
        /// </summary>
        public BaseForm[] forms=new BaseForm[24];
        public System.Xml.XmlDocument settings;

        /// <summary>
        /// Загружает настройки
        /// </summary>
        public void LoadSettings(string file)
        {
            settings = new System.Xml.XmlDocument();
            settings.Load(System.IO.Path.GetDirectoryName(Program.projectFileName) + @"\"+file);
        }

        /// <summary>
        /// Сохраняет настройки
        /// </summary>
        public void SaveSettings(string file)
        {
            // If LoadSettings was never called, settings is null and nothing is saved.
            if (settings != null)
                settings.Save(System.IO.Path.GetDirectoryName(Program.projectFileName) + @"\" + file);
        }

        /// <summary>
        /// закрывает все окна
        /// </summary>
        public void CloseAllForms()
        {
            for (int i = 0; i < forms.Length; i++)
            {
                BaseForm form = forms[i];
                if (form == null) continue;

                // The loop breaks right after removing a tab, because continuing a foreach over a
                // changed collection would throw.
                foreach (TabPage tb in frmStart.frmtabs.tabControl.TabPages)
                {
                    if (tb.Text == form.Text)
                    {
                        frmStart.frmtabs.tabControl.TabPages.Remove(tb);
                        form.saveOnClose = false;
                        form.Close();
                        break;
                    }
                }
            }
            // The tab window closes only when no tabs remain, so it stays open if any tab had no
            // matching form.
            if (frmStart.frmtabs.tabControl.TabCount==0)
                frmStart.frmtabs.Close();
        }

        /// <summary>
        /// Отроет порт для работы с памятью
        /// </summary>
        public virtual DataFeeder OpenFeederEnableEeprom()
        {
            DataFeeder d = new DataFeeder();
            if (!port.isOffline)
            {
                // EEPROM write is enabled on this same instance before OpenFeeder initializes it,
                // and a failure at either step gives null.
                if (!d.EnableEepromWrite(port.portname, port.baud, port.parity, port.databits, port.stopbits, address, timeout))
                    return null;
                return OpenFeeder(d);
            }
            return null;
        }

        /// <summary>
        /// Отроет порт для работы с памятью
        /// </summary>
        public virtual DataFeeder OpenFeeder(DataFeeder d = null)
        {
            DataFeeder df = d;
            if (df == null) df = new DataFeeder();
            if (!port.isOffline)
                if (df.Init(port.portname, port.baud, port.parity, port.databits, port.stopbits, address, timeout, false))
                    return df;
            return null;
        }

        /// <summary>
        /// Закроет порт управления
        /// </summary>
        public virtual void CloseFeeder(DataFeeder df)
        {
            // A null argument is ignored, so a failed open's result can be passed straight in.
            if (df != null)
            {
                df.Uninit();
            }
        }
    }
}
