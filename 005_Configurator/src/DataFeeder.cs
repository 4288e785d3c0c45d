/*
 * Drives a Modbus slave over a serial line and moves configuration values between the device's
 * holding registers and XML item elements. Init must run first: it builds and connects the driver
 * and stores the slave address, retry count and pauses that the register helpers and XML loops
 * use. The typed Read and Write helpers pass straight to the driver. ReadXmlData and WriteXmlData
 * loop over items, select a setup through register 109, resolve ref links and convert values with
 * the mul factor. Init and the XML loops report errors through the shared MessageBox field, while
 * cancellation disconnects the driver and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows;
using System.Threading;
using OsmModbusController;
using OsmModbusController.Exceptions;
using System.IO.Ports;
using System.Globalization;
using System.Windows.Forms;

namespace Configurator
{
    public class DataFeeder
    {
        /// <summary>
        /// Public and static, so every instance shares it and code outside the class can swap in
        /// another IMessageBox; every dialog raised in this class goes through it.
        /// </summary>
        public static IMessageBox MessageBox = new DefaultMessageBox();
        /// <summary>
        /// Assigned only by Init; every register helper dereferences it, so calling one before Init
        /// throws NullReferenceException.
        /// </summary>
        private ModbusDriver _modbusDriver;
        /// <summary>
        /// Kept as an int and narrowed with Convert.ToByte on every call, so a value outside 0 to
        /// 255 is accepted by Init but throws OverflowException at the first register access.
        /// </summary>
        private int slaveAddress;
        /// <summary>
        /// Lets StepPB re-invoke itself on the control's UI thread.
        /// </summary>
        private delegate void StepDelegate(ProgressBar control);
        /// <summary>
        /// Attempts per item in the XML loops, replaced by Init. With 0 or less the retry loop
        /// never runs, so items are neither read nor written and no progress is reported.
        /// </summary>
        private int Retries = 1;
        /// <summary>
        /// Milliseconds slept between a failed attempt and the next one.
        /// </summary>
        private int WaitToRetry = 100;
        /// <summary>
        /// Milliseconds slept after selecting a setup and after each finished item.
        /// </summary>
        private int pauseTime;
        public DataFeeder()
        {
            
        }

        /// <summary>
        /// Returns true only when the driver was constructed and Connect returned; any exception or
        /// an empty port name yields false. Timeout, retries, retry pause and slave address are
        /// stored only after the driver constructor succeeds.
        /// </summary>
        public bool Init(string portname, int baud, Parity parity, int databits, StopBits stopbits, int address,
                         int timeout, int pauseTime, int retries, int pauseAfterRetry, bool bSilent = false)
        {
            bool result = false;
            // Stored before the port name is checked, so it changes even when Init returns false.
            this.pauseTime = pauseTime;
            if (!string.IsNullOrEmpty(portname))
            {
                try
                {
                    _modbusDriver = new ModbusDriver(portname, baud, parity, databits, stopbits);
                    _modbusDriver.TimeOut = timeout;
                    WaitToRetry = pauseAfterRetry;
                    Retries = retries;
                    this.slaveAddress = address;
                    // If Connect throws, _modbusDriver still refers to the new unconnected driver
                    // while the result stays false.
                    _modbusDriver.Connect();
                    result = true;
                }
                catch (Exception e)
                {
                    // bSilent suppresses only the dialog; the failure is still reported through
                    // the false result.
                    if (!bSilent)
                    {
                        MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            else
            {
                if (!bSilent)
                {
                    MessageBox.Show("Порт не задан", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            return result;
        }

        /// <summary>
        /// Any exception is shown in a dialog instead of being thrown, so callers cannot tell
        /// whether disconnecting worked. This includes the NullReferenceException raised when Init
        /// never built a driver.
        /// </summary>
        public void Uninit()
        {
            try
            {
                _modbusDriver.Disconnect();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Works independently of Init: opens its own SerialPort with the given settings and sends
        /// one write-single-coil request through a separate RTU master. It disposes both before
        /// returning. Returns true only when nothing threw; an address outside 0 to 255 fails in
        /// Convert.ToByte inside the try and is shown like any other error.
        /// </summary>
        public bool EnableEepromWrite(string portname, int baud, Parity parity, int databits, StopBits stopbits, int address, int timeout)
        {
            bool bRet = false;
            try
            {
                using (var port = new SerialPort(portname))
                {
                    port.BaudRate = baud;
                    port.DataBits = databits;
                    port.Parity = parity;
                    port.StopBits = stopbits;
                    port.ReadTimeout = timeout;
                    port.WriteTimeout = timeout;
                    port.Open();
                    using(var master = Modbus.Device.ModbusSerialMaster.CreateRtu(port))
                    {
                        // Sets coil 64 of the given slave to true.
                        master.WriteSingleCoil(Convert.ToByte(address), 64, true);
                    }
                    
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return bRet;
        }
        /// <summary>
        /// Overload taking an int address, chosen for int arguments such as literals. It shows
        /// register-writing and not-responding errors in a dialog and returns normally. Any other
        /// exception propagates, including the OverflowException that Convert.ToUInt16 throws for
        /// addresses below 0 or above 65535.
        /// </summary>
        public void WriteByte(int addr, byte value)
        {
            try
            {
                _modbusDriver.HoldingRegister.WriteByte(Convert.ToByte(slaveAddress),Convert.ToUInt16(addr), value);
            }
            catch(RegisterWritingException e)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (DeviceIsNotRespondingException e)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Pass-through read using the slave address from Init; exceptions from the driver are not
        /// caught here, so they reach the caller's handlers.
        /// </summary>
        public byte ReadByte(ushort addr)
        {
            return _modbusDriver.HoldingRegister.ReadByte(Convert.ToByte(slaveAddress),addr);
        }

        public ushort ReadUInt16(ushort addr)
        {
            return _modbusDriver.HoldingRegister.ReadUInt16(Convert.ToByte(slaveAddress),addr);
        }

        public uint ReadUInt32(ushort addr)
        {
            return _modbusDriver.HoldingRegister.ReadUInt32(Convert.ToByte(slaveAddress),addr);
        }

        /// <summary>
        /// Reads three 16-bit registers spaced ten apart and decodes their bytes as ASCII. For
        /// startAddress 200 it reads 200, 210 and 220. A register that fails to read is skipped
        /// without notice, so the result can be shorter than six characters.
        /// </summary>
        public string ReadString(ushort startAddress, int length)
        {
            List<Byte> values = new List<byte>();
            for (byte i = 0; i < 3; i++)
            {
                try
                {
                    // The sum is computed as int and cast to ushort, so start addresses within 20
                    // of 65535 wrap around to low addresses.
                    var addr = (ushort)(startAddress + i * 10);
                    var unit = _modbusDriver.HoldingRegister.ReadUInt16(Convert.ToByte(slaveAddress), addr);
                    var val = BitConverter.GetBytes(unit);
                    // BitConverter returns bytes in machine order, so on a little-endian machine
                    // reversing puts the high byte first; a register holding 0x4142 then
                    // contributes "AB".
                    Array.Reverse(val);
                    values.AddRange(val);
                }
                catch (Exception)
                {
                }
            }

            return Encoding.ASCII.GetString(values.ToArray(), 0, values.Count);
        }

        public short ReadInt16(ushort addr)
        {
            return _modbusDriver.HoldingRegister.ReadInt16(Convert.ToByte(slaveAddress), addr);
        }

        public int ReadInt32(ushort addr)
        {
            return _modbusDriver.HoldingRegister.ReadInt32(Convert.ToByte(slaveAddress), addr);
        }

        /// <summary>
        /// Forwards with no progress reporter; note that the parameter order differs from the full
        /// overload.
        /// </summary>
        public bool ReadXmlData(XmlElement[] list, CancellationToken token, bool IsSetup1 = true)
        {
            return ReadXmlData(list, null, IsSetup1, token);
        }

        /// <summary>
        /// If the element has a non-empty ref attribute, reads from the first item anywhere in the
        /// owning document whose number attribute equals it. It falls back to the element itself
        /// when no such item exists. A missing attribute yields an empty string, as
        /// XmlElement.GetAttribute does.
        /// </summary>
        public static string GetItemAttribute(XmlElement element, string attribute)
        {
            XmlElement el = element;
            var reference = el.GetAttribute("ref");
            if (!String.IsNullOrEmpty(reference))
            {
                var xelement = element.OwnerDocument.SelectSingleNode("//item[@number='" + reference + "']");
                if (xelement != null)
                {
                    el = (XmlElement)xelement;
                }
            }
            var value = el.GetAttribute(attribute);
            return value;
        }

        /// <summary>
        /// Resolves ref the same way as GetItemAttribute, so setting a value on an element that has
        /// a ref changes the referenced item and leaves the element itself untouched.
        /// </summary>
        public static void SetItemAttribute(XmlElement element, string attribute, string value)
        {
            XmlElement el = element;
            var reference = el.GetAttribute("ref");
            if (!String.IsNullOrEmpty(reference))
            {
                var xelement = element.OwnerDocument.SelectSingleNode("//item[@number='" + reference + "']");
                if (xelement != null)
                {
                    el = (XmlElement)xelement;
                }
            }
            el.SetAttribute(attribute, value);
        }

        /// <summary>
        /// Reads each item from the device into its read attribute, or read1 for the second setup.
        /// Per item it resolves ref, optionally writes regidx to register reg, reads the register
        /// at dec by type, then multiplies by mul. Read failures that survive every retry are
        /// collected and shown together while the loop goes on. A write failure on the last
        /// attempt, a parse error or any other exception stops the loop, shows a dialog and returns
        /// false.
        /// </summary>
        public bool ReadXmlData(XmlElement[] list, IProgress<int> progress, bool isSetup1, CancellationToken token)
        {
            // Count of items finished so far and the value sent to progress, so it rises by one
            // per successful item.
            int i = 0;
            var sReadAttr = isSetup1 ? "read" : "read1";
            var sSetupName = isSetup1 ? "Набор 1" : "Набор 2";
            try
            {
                List<RegisterReadingException> exceptionsList = new List<RegisterReadingException>();
                // Writes setup number 1 or 2 to register 109, the register SetChangeingSetup also
                // writes, then pauses before the first item.
                WriteInt32(109, isSetup1 ? 1 : 2);
                Thread.Sleep(pauseTime);
                foreach (XmlElement elem in list)
                {
                    // Checked once per item here and again before device access; the resulting
                    // OperationCanceledException is handled by the catch at the bottom.
                    token.ThrowIfCancellationRequested();
                    // The loop stops after the first successful attempt, so progress counts each
                    // item once.
                    for (int n = 0; n < Retries; n++)
                    {
                        try
                        {
                            var el = elem;
                            String reference = el.GetAttribute("ref");
                            if (!String.IsNullOrEmpty(reference))
                            {
                                // Same ref resolution as GetItemAttribute, so the value read is
                                // stored on the referenced item rather than on the element in the
                                // list.
                                var xelement = elem.OwnerDocument.SelectSingleNode("//item[@number='" + reference + "']");
                                if (xelement != null)
                                {
                                    el = (XmlElement)xelement;
                                }
                            }
                            var type = el.GetAttribute("type");
                            // dec holds the data register address. A missing or non-numeric value
                            // throws FormatException, which no retry handler catches, so the whole
                            // read ends.
                            var del = ushort.Parse(el.GetAttribute("dec"));
                            var regAddres = el.GetAttribute("reg");
                            var byteValue = el.GetAttribute("regidx");
                            token.ThrowIfCancellationRequested();
                            // When both reg and regidx are set, the regidx byte is written to
                            // register reg before reading. Convert.ToUInt16 yields a ushort, so
                            // the ushort overload of WriteByte runs and its failures reach the
                            // RegisterWritingException handler below.
                            if (!String.IsNullOrEmpty(regAddres) && !String.IsNullOrEmpty(byteValue))
                            {
                                var reg = byte.Parse(byteValue);
                                WriteByte(Convert.ToUInt16(regAddres), byte.Parse(byteValue));
                            }
                            // Type names match without regard to case. An unknown type reads
                            // nothing and leaves the attribute as it was, though the mul step
                            // below still applies to it.
                            if (String.Compare(type, "uint8", true) == 0)
                            {
                                var unit = ReadByte(del);
                                el.SetAttribute(sReadAttr, unit.ToString());
                            }
                            else if (String.Compare(type, "uint16", true) == 0)
                            {
                                var unit = ReadUInt16(del);
                                el.SetAttribute(sReadAttr, unit.ToString());
                            }
                            else if (String.Compare(type, "uint32", true) == 0)
                            {
                                var unit = ReadUInt32(del);
                                el.SetAttribute(sReadAttr, unit.ToString());
                            }
                            else if (String.Compare(type, "int16", true) == 0)
                            {
                                var unit = ReadInt16(del);
                                el.SetAttribute(sReadAttr, unit.ToString());
                            }
                            else if (String.Compare(type, "int32", true) == 0)
                            {
                                var unit = ReadInt32(del);
                                el.SetAttribute(sReadAttr, unit.ToString());
                            }
                            var mul = Convert.ToDouble(el.GetAttribute("mul"), NumberFormatInfo.InvariantInfo);
                            if (mul != 1)
                            {
                                var r = Convert.ToDouble(el.GetAttribute(sReadAttr), NumberFormatInfo.InvariantInfo);
                                r *= mul;
                                // Formatted with the invariant culture, which matches the
                                // invariant parsing WriteXmlData applies to the same attribute.
                                el.SetAttribute(sReadAttr, r.ToString(CultureInfo.InvariantCulture));
                            }
                            Thread.Sleep(pauseTime);
                            if (progress != null)
                            {
                                progress.Report(++i);
                            }
                            // Leaves the retry loop after the first successful attempt.
                            break;
                        }
                        catch (RegisterWritingException)
                        {
                            // A failed reg write on the final attempt is rethrown and caught by
                            // the general catch below, which shows it and returns false,
                            // abandoning the remaining items.
                            if (n == Retries - 1)
                            {
                                throw;
                            }
                            Thread.Sleep(WaitToRetry);
                        }
                        catch (RegisterReadingException ex)
                        {
                            // A read failure on the final attempt is recorded and the next item
                            // starts. That item gets no progress report, so the reported count can
                            // end below the number of items.
                            if (n == Retries - 1)
                            {
                                exceptionsList.Add(ex);
                            }
                            else
                            {
                                Thread.Sleep(WaitToRetry);
                            }
                        }
                    }
                }
                // Builds one dialog text in which each message is prefixed with an asterisk and
                // followed by a blank line; true is still returned when some items failed.
                if (exceptionsList.Any())
                {
                    if (exceptionsList.Any())
                    {
                        string exceptions = "";
                        foreach (var ex in exceptionsList)
                        {
                            exceptions = exceptions + "*" + ex.Message;
                            exceptions += "\r\n";
                            exceptions += "\r\n";
                        }
                        MessageBox.Show(exceptions, sSetupName + ": Ошибки чтения", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                return true;
            }
            catch (DeviceIsNotRespondingException e)
            {
                // Shown, then false is returned; items after the one that failed are not read.
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (OperationCanceledException)
            {
                // Disconnects before rethrowing, so Init must run again before further device
                // access; the new exception carries a fixed message and no token.
                Uninit();
                throw new OperationCanceledException("Процесс отменён!");
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return false;
        }

        /// <summary>
        /// Overload with a ushort address and no exception handling; ushort arguments pick it, so
        /// errors reach the caller.
        /// </summary>
        public void WriteByte(ushort addr, byte value)
        {
            _modbusDriver.HoldingRegister.WriteByte(Convert.ToByte(slaveAddress), addr, value);
        }

        /// <summary>
        /// Typed writes pass straight to the driver with the stored slave address; failures are not
        /// caught here.
        /// </summary>
        public void WriteUInt16(ushort addr, ushort value)
        {
            _modbusDriver.HoldingRegister.WriteUInt16(Convert.ToByte(slaveAddress), addr, value);
        }

        public void WriteUInt32(ushort addr, uint value)
        {
            _modbusDriver.HoldingRegister.WriteUInt32(Convert.ToByte(slaveAddress), addr, value);
        }

        public void WriteInt16(ushort addr, short value)
        {
            _modbusDriver.HoldingRegister.WriteInt16(Convert.ToByte(slaveAddress), addr, value);
        }

        public void WriteInt32(ushort addr, int value)
        {
            _modbusDriver.HoldingRegister.WriteInt32(Convert.ToByte(slaveAddress), addr, value);
        }

        /// <summary>
        /// Steps a Windows Forms progress bar from any thread. Off the UI thread it calls itself
        /// again through Invoke, which blocks until the UI thread has run PerformStep.
        /// </summary>
        public void StepPB(ProgressBar control)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new StepDelegate(StepPB), new object[] { control });
            }
            else
            {
                control.PerformStep();
            }
        }

        /// <summary>
        /// Forwards to the full overload; with defaults there is no progress reporting and setup 1
        /// is used.
        /// </summary>
        public bool WriteXmlData(XmlElement[] list, CancellationToken token, IProgress<int> progress = null, bool isSetup1 = true)
        {
            return WriteXmlData(list, progress, isSetup1, token);
        }

        /// <summary>
        /// Writes each item's read value, or read1 for the second setup, back to the device. Per
        /// item it skips elements whose modify attribute is "НЕТ", resolves ref, divides by mul,
        /// optionally writes regidx to register reg, then writes the register at dec by type.
        /// Unlike ReadXmlData, a write failure on the last attempt is collected and the loop
        /// continues. Such failures are shown together at the end and true is still returned.
        /// </summary>
        public bool WriteXmlData(XmlElement[] list, IProgress<int> progress, bool isSetup1, CancellationToken token)
        {
            int i = 0;
            var sReadAttr = isSetup1 ? "read" : "read1";
            var sSetupName = isSetup1 ? "Набор 1" : "Набор 2";
            try
            {
                List<RegisterWritingException> exceptionsList = new List<RegisterWritingException>();
                WriteInt32(109, isSetup1 ? 1 : 2);
                Thread.Sleep(pauseTime);
                foreach (XmlElement elem in list)
                {
                    // Set once a non-zero regidx is written for this item; from then on, register
                    // 8 is reset to 0 after each remaining attempt.
                    bool bDisableEEPROM = false;
                    // Lets the retry loop end after a success; it stays false for skipped items.
                    bool bDone = false;
                    token.ThrowIfCancellationRequested();
                    for (int n = 0; n < Retries; n++)
                    {
                        try
                        {
                            var el = elem;
                            // continue moves to the next retry attempt, not the next item, so a
                            // skipped element runs through all attempts doing nothing and gets no
                            // pause or progress report.
                            if (el.GetAttribute("modify") == "НЕТ")
                            {
                                continue;
                            }
                            String reference = el.GetAttribute("ref");
                            if (!String.IsNullOrEmpty(reference))
                            {
                                var xelement = elem.OwnerDocument.SelectSingleNode("//item[@number='" + reference + "']");
                                if (xelement != null)
                                {
                                    el = (XmlElement)xelement;
                                }
                            }
                            var type = el.GetAttribute("type");
                            var del = ushort.Parse(el.GetAttribute("dec"));

                            double r = 0;
                            // A value that does not parse as an invariant float writes nothing,
                            // yet the item still counts as done and is reported to progress.
                            if (Double.TryParse(el.GetAttribute(sReadAttr), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out r))
                            {
                                var mul = Convert.ToDouble(el.GetAttribute("mul"), NumberFormatInfo.InvariantInfo);
                                if (mul != 1)
                                {
                                    // Reverses the scaling done by ReadXmlData: 123.4 with mul 0.1
                                    // becomes about 1234, which the conversions below round.
                                    r /= mul;
                                }
                                var regAddres = el.GetAttribute("reg");
                                var byteValue = el.GetAttribute("regidx");
                                token.ThrowIfCancellationRequested();
                                if (!String.IsNullOrEmpty(regAddres) && !String.IsNullOrEmpty(byteValue))
                                {
                                    // The flag is set before the write, so the reset of register 8
                                    // happens even if this write fails.
                                    bDisableEEPROM = byte.Parse(byteValue) != 0;
                                    WriteByte(Convert.ToUInt16(regAddres), byte.Parse(byteValue));
                                }
                                // Convert.ToByte and the other conversions round to the nearest
                                // integer, with halves going to even. A value outside the target
                                // range throws OverflowException, which is not retried and ends
                                // the whole write.
                                if (String.Compare(type, "uint8", true) == 0)
                                {
                                    WriteByte(del, Convert.ToByte(r));
                                }
                                else if (String.Compare(type, "uint16", true) == 0)
                                {
                                    WriteUInt16(del, Convert.ToUInt16(r));
                                }
                                else if (String.Compare(type, "uint32", true) == 0)
                                {
                                    WriteUInt32(del, Convert.ToUInt32(r));
                                }
                                else if (String.Compare(type, "int16", true) == 0)
                                {
                                    WriteInt16(del, Convert.ToInt16(r));
                                }
                                else if (String.Compare(type, "int32", true) == 0)
                                {
                                    WriteInt32(del, Convert.ToInt32(r));
                                }
                            }
                            Thread.Sleep(pauseTime);
                            if (progress != null)
                            {
                                progress.Report(++i);
                            }
                            bDone = true;
                        }
                        catch (RegisterWritingException ex)
                        {
                            // Covers failures of both the regidx write and the data write; on the
                            // last attempt the error is kept, and the loop ends because bDone
                            // stays false.
                            if (n == Retries-1)
                            {
                                exceptionsList.Add(ex);
                            }
                            else
                            {
                                Thread.Sleep(WaitToRetry);
                            }
                        }
                        // Runs after each attempt once the flag is set, whether the attempt
                        // succeeded or not.
                        if (bDisableEEPROM)
                        {
                            try
                            {
                                // The literal 8 is an int, so this resolves to the int overload of
                                // WriteByte, which shows its own writing and not-responding
                                // errors.
                                WriteByte(8, 0);
                            }
                            catch (RegisterWritingException ex)
                            {
                                exceptionsList.Add(ex);
                                Thread.Sleep(WaitToRetry);
                            }
                        }
                        if (bDone)
                        {
                            break;
                        }
                    }
                }
                // Same aggregated dialog as in ReadXmlData, titled for writing; true is returned
                // either way.
                if(exceptionsList.Any())
                {
                    string exceptions = "";
                    foreach(var ex in exceptionsList)
                    {
                        exceptions = exceptions + "*" + ex.Message;
                        exceptions += "\r\n";
                        exceptions += "\r\n";
                    }
                    MessageBox.Show(exceptions, sSetupName + ": Ошибки записи", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return true;
            }
            catch (DeviceIsNotRespondingException e)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (OperationCanceledException)
            {
                // As in ReadXmlData, the driver is disconnected and a fresh exception with a fixed
                // message is thrown.
                Uninit();
                throw new OperationCanceledException("Процесс отменён!");
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return false;
        }

        /// <summary>
        /// Writes the number to register 109, the same register both XML loops write before their
        /// items; the number is not range-checked.
        /// </summary>
        public void SetChangeingSetup(int number)
        {
            WriteInt32(109, number);

        }

        /// <summary>
        /// Sends the underlying integer of the SetupN value.
        /// </summary>
        public void SetChangeingSetup(SetupN number)
        {
            WriteInt32(109, (int)number);
        }

        /// <summary>
        /// Reads register 99, not register 109 that the setup setters write, and widens the UInt16
        /// to int.
        /// </summary>
        public int GetActiveSetup()
        {
            return ReadUInt16(99);
        }
    }
}
