/*
 * DataFeeder wraps a serial link to a device, which Init opens over FC or Modbus RTU, and moves
 * parameter values between that device and item elements of an XML project. ReadXmlData and
 * WriteXmlData walk a list of items and follow each item's ref to the element that holds its
 * address, type, register index and scale. They then read or write through the typed helpers,
 * which retry on their own before the per-item retry loop tries again. Failures are gathered and
 * shown together in one message box. Cancellation disconnects the link, so Init has to run again
 * before the next transfer; Port records one serial port's settings and is looked up by name in
 * Program.ports.
 */
using FCprotocol;
using FvcLcpLib;
using OsmModbusController;
using OsmModbusController.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using Task = System.Threading.Tasks.Task;
using MessageBox = System.Windows.MessageBox;

namespace Configurator
{
    public class DataFeeder : IDisposable
    {
        /// <summary>
        /// Selects which communication class the second Init builds.
        /// </summary>
        public enum Protocol
        {
            FC,
            ModbusRTU
        }
        // Made on first use, so the parts of the class that show nothing also load where there is
        // no WPF (tests under Mono).
        private static IMessageBox messageBox;
        /// <summary>
        /// The field is static, so the setter replaces the box used by every DataFeeder at once.
        /// </summary>
        public static IMessageBox MessageBox { get => messageBox ?? (messageBox = new DefaultMessageBox()); set => messageBox = value; }
        /// <summary>
        /// Set by the callers while a background poll runs; the link is then opened without error
        /// messages.
        /// </summary>
        public static bool InBackground;
        private ModbusDriver _modbusDriver;
        private int slaveAddress;

        /// <summary>
        /// The link that every read and write goes through; it is null until an Init succeeds, and
        /// Uninit disconnects it without clearing it.
        /// </summary>
        private Communications.IFVCSerialCommunication _comm;
        /// <summary>
        /// Milliseconds slept after the setup write and after each item in the XML transfers; set
        /// by Init.
        /// </summary>
        private int pauseTime;
        private SerialPort port;
        private FCdriver fc;
        /// <summary>
        /// When true, the XML transfers first write 1 or 2 to address 109 and the typed writes keep
        /// their address; when false, that write is skipped and the 16- and 32-bit writes pass
        /// through UpdateAddress.
        /// </summary>
        private bool enableWriteSetupNumber;
        public DataFeeder()
        {
        }

        /// <summary>
        /// Always opens the FC protocol; returns false instead of throwing, showing the error
        /// unless bSilent is set. timeout is accepted but not used here.
        /// </summary>
        public bool Init(
            string portname,
            int baud,
            Parity parity,
            int databits,
            StopBits stopbits,
            int address,
            int timeout,
            int pauseTime,
            int retries,
            int pauseAfterRetry,
            bool enableWriteSetupNumber,
            bool bSilent = false
            )
        {
            // The retry settings are stored before the port name is checked, so they change even
            // when Init returns false.
            this.pauseTime = pauseTime;
            this.enableWriteSetupNumber = enableWriteSetupNumber;
            Retries = retries;
            WaitToRetry = pauseAfterRetry;
            if (string.IsNullOrEmpty(portname))
            {
                if (bSilent == false)
                    MessageBox.Show("Порт не задан", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            try
            {
                // If the constructor throws, the assignment never happens, so _comm keeps whatever
                // link it held before and Init returns false.
                _comm = new Configurator.Communications.FCCommunication(portname, baud, parity, databits, stopbits, address);
                return true;
            }
            catch (Exception e)
            {
                if (bSilent == false)
                    MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return false;
        }

        /// <summary>
        /// Инициализация драйвера
        /// </summary>
        /// <param name="protocol">FC или ModbusRTU</param>
        public bool Init(
            DeviceType deviceType,
            string portname,
            int baud,
            Parity parity,
            int databits,
            StopBits stopbits,
            int address,
            int timeout,
            int pauseTime,
            int retries,
            int pauseAfterRetry,
            bool enableWriteSetupNumber,
            Protocol protocol,
            bool bSilent = false
            )
        {
            this.pauseTime = pauseTime;
            this.enableWriteSetupNumber = enableWriteSetupNumber;
            Retries = retries;
            WaitToRetry = pauseAfterRetry;
            if (string.IsNullOrEmpty(portname))
            {
                if (bSilent == false)
                    MessageBox.Show("Порт не задан", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            try
            {
                switch (protocol)
                {
                    case Protocol.FC:
                        _comm = new Configurator.Communications.FCCommunication(portname, baud, parity, databits, stopbits, address);
                        break;
                    case Protocol.ModbusRTU:
                        // Only the Modbus RTU link receives the device type and the timeout.
                        _comm = new Configurator.Communications.ModbusRTUCommunication(deviceType, portname, baud, parity, databits, stopbits, address, timeout);
                        break;
                }
                return true;
            }
            catch (Exception e)
            {
                if (!bSilent)
                    MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return false;
        }

        /// <summary>
        /// Errors from Disconnect are shown in a message box rather than thrown, and bSilent and
        /// InBackground are not consulted. This includes the null reference raised when no Init has
        /// succeeded.
        /// </summary>
        public void Uninit()
        {
            try
            {
                _comm.Disconnect();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void Dispose()
        {
            Uninit();
        }

        /// <summary>
        /// Performs no I/O and reports success whatever the arguments are.
        /// </summary>
        public bool EnableEepromWrite(string portname, int baud, Parity parity, int databits, StopBits stopbits, int address, int timeout)
        {
            return true;
        }

        public ushort ReadStatusWord()
        {
            return _comm.ReadStatusWord();
        }

        /// <summary>
        /// Takes the index before the value, unlike the UInt16 overload below; neither byte write
        /// retries or passes through UpdateAddress.
        /// </summary>
        public void WriteByte(int addr, byte index, byte value)
        {
            _comm.WriteByte(addr, index, value);
        }
        /// <summary>
        /// Per-item attempts in the XML transfers; Init overwrites both defaults. With zero, the
        /// per-item loops never run, so every item is skipped with no error and no progress report.
        /// </summary>
        private int Retries = 1;
        /// <summary>
        /// Milliseconds slept between those per-item attempts.
        /// </summary>
        private int WaitToRetry = 100;

        /// <summary>
        /// The typed reads go through ReadWithRetry and never remap the address, unlike the 16- and
        /// 32-bit writes.
        /// </summary>
        public Byte ReadByte(UInt16 addr, byte index = 0)
        {
            return ReadWithRetry(() => _comm.ReadByte(addr, index));       
        }

        public ushort ReadUInt16(UInt16 addr, byte index = 0)
        {
            return ReadWithRetry(() => _comm.ReadUInt16(addr, index));
        }

        public uint ReadUInt32(UInt16 addr, byte index = 0)
        {
            return ReadWithRetry(() => _comm.ReadUInt32(addr, index));            
        }

        public short ReadInt16(UInt16 addr, byte index = 0)
        {
            return ReadWithRetry(() => _comm.ReadInt16(addr, index));
        }

        public int ReadInt32(UInt16 addr, byte index = 0)
        {
            return ReadWithRetry(() => _comm.ReadInt32(addr, index));
        }

        /// <summary>
        /// Calls readFunc up to MaxRetries (3) times and waits DelayTimeout (200 ms) after each
        /// failure but the last. The third failure is wrapped with the original as inner exception,
        /// so a read that keeps failing costs three calls and 400 ms of waiting.
        /// </summary>
        private T ReadWithRetry<T>(Func<T> readFunc)
        {
            for (int retryCount = 0; retryCount < MaxRetries; retryCount++)
            {
                try
                {
                    return readFunc();                   
                }
                catch (Exception e)
                {
                    if (retryCount == MaxRetries - 1)
                        throw new Exception("Ошибка чтения", e);

                    Task.Delay(DelayTimeout).Wait();
                }
            }

            // Reached only if MaxRetries were zero.
            return default(T);
        }

        /// <summary>
        /// Unlike the numeric reads, a string read is not retried.
        /// </summary>
        public string ReadString(ushort startAddress, byte index, int length)
        {
            return _comm.ReadString(startAddress, index, length);
        }

        /// <summary>
        /// Forwards with no progress reporter.
        /// </summary>
        public bool ReadXmlData(
            XmlElement[] list,
            System.Threading.CancellationToken token,
            bool IsSetup1 = true,
            bool ignoreException = true
            )
        {
            return ReadXmlData(list, null, IsSetup1, token, ignoreException);
        }

        /// <summary>
        /// When the element has a non-empty ref, the attribute is read from the first item anywhere
        /// in the document whose number equals that ref; for example, ref="12" reads from the item
        /// with number="12". With no match, the element's own attribute is used, and a missing
        /// attribute yields an empty string.
        /// </summary>
        public static string GetItemAttribute(XmlElement element, string attribute)
        {
            XmlElement item = element;
            string itemRef = item.GetAttribute("ref");

            if (!string.IsNullOrEmpty(itemRef))
            {
                XmlElement refElement = (XmlElement)item.OwnerDocument.SelectSingleNode("//item[@number='" + itemRef + "']");
                if (refElement != null)
                    item = refElement;
            }
            return item.GetAttribute(attribute);
        }

        /// <summary>
        /// Uses the same ref resolution, so the value lands on the referenced item, not on the
        /// element passed in.
        /// </summary>
        public static void SetItemAttribute(XmlElement element, string attribute, string value)
        {
            XmlElement item = element;
            string itemRef = item.GetAttribute("ref");

            if (!string.IsNullOrEmpty(itemRef))
            {
                XmlElement refElement = (XmlElement)item.OwnerDocument.SelectSingleNode("//item[@number='" + itemRef + "']");
                if (refElement != null)
                    item = refElement;
            }
            item.SetAttribute(attribute, value);
        }

        /// <summary>
        /// Returns true once the loop finishes, even if some items failed, since those failures are
        /// only listed in a message box. Returns false after an exception outside the per-item
        /// handling has been shown; with ignoreException false, an item's last failure propagates
        /// to the caller instead.
        /// </summary>
        public bool ReadXmlData(
            XmlElement[] list,
            IProgress<int> progress,
            bool isSetup1,
            System.Threading.CancellationToken token,
            bool ignoreException = true
            )
        {
            int Step = 0;
            // Setup 1 values are stored in read and setup 2 values in read1, on the referenced
            // element.
            var readAttr = isSetup1 ? "read" : "read1";
            var setupCaption = isSetup1 ? "Набор 1:" : "Набор 2:";
            if (enableWriteSetupNumber == false)
                setupCaption = "";

            try
            {
                List<Exception> exceptions = new List<Exception>();

                if (enableWriteSetupNumber)
                {
                    // Overload resolution picks the UInt16 overload, so 1 or 2 is sent as the
                    // value with index 0 to address 109.
                    WriteByte((ushort)109, (byte)(isSetup1 ? 1 : 2), 0);
                }

                Thread.Sleep(pauseTime);
                foreach (System.Xml.XmlElement item in list)
                {
                    // This check sits outside the per-attempt try, so a cancellation here reaches
                    // the OperationCanceledException handler, which disconnects and rethrows.
                    token.ThrowIfCancellationRequested();
                    // Each item is tried up to Retries times, WaitToRetry apart; the typed reads
                    // still retry three times on their own. With ignoreException false the last
                    // failure goes to the caller.
                    for (int i = 0; i < Retries; i++)
                        try
                        {
                            var ItemToRead = item;
                            string itemRef = ItemToRead.GetAttribute("ref");
                            if (!string.IsNullOrEmpty(itemRef))
                            {
                                XmlElement refElement = (XmlElement)ItemToRead.OwnerDocument.SelectSingleNode("//item[@number='" + itemRef + "']");
                                if (refElement != null)
                                    ItemToRead = refElement;
                            }
                            string type = ItemToRead.GetAttribute("type");
                            // dec is the register address; a missing or non-numeric dec throws
                            // here and counts as a failed attempt.
                            ushort dec = ushort.Parse(ItemToRead.GetAttribute("dec"));
                            var regidx = ItemToRead.GetAttribute("regidx");

                            token.ThrowIfCancellationRequested();
                            byte index;
                            // A missing or invalid regidx leaves index at 0.
                            byte.TryParse(regidx, out index);

                            // Type names compare case-insensitively, so "UInt16" matches too; an
                            // unrecognised type reads nothing and still counts as a success.
                            if (String.Compare(type, "uint8", true) == 0)
                            {
                                var v = ReadByte(dec, index);
                                ItemToRead.SetAttribute(readAttr, v.ToString());

                            }
                            else if (String.Compare(type, "uint16", true) == 0)
                            {
                                var v = ReadUInt16(dec, index);
                                ItemToRead.SetAttribute(readAttr, v.ToString());

                            }
                            else if (String.Compare(type, "uint32", true) == 0)
                            {
                                var v = ReadUInt32(dec, index);
                                ItemToRead.SetAttribute(readAttr, v.ToString());
                            }
                            else if (String.Compare(type, "int16", true) == 0)
                            {
                                var v = ReadInt16(dec, index);
                                ItemToRead.SetAttribute(readAttr, v.ToString());
                            }
                            else if (String.Compare(type, "int32", true) == 0)
                            {
                                var v = ReadInt32(dec, index);
                                ItemToRead.SetAttribute(readAttr, v.ToString());
                            }
                            else if (type.Contains("VisStr"))
                            {
                                // For example, "VisStr[16]" splits into "VisStr", "16" and "", so
                                // 16 characters are read; without a numeric length in the brackets
                                // nothing is read.
                                var items = type.Split(new char[] { '[', ']' });
                                if (items.Length >= 2)
                                {
                                    int length;
                                    if (int.TryParse(items[1], out length))
                                    {
                                        ItemToRead.SetAttribute(readAttr, ReadString(dec, index, length));
                                    }
                                }
                            }
                            string mul = ItemToRead.GetAttribute("mul");
                            if (mul == "" || mul == null)
                                mul = "1";
                            // The raw value is scaled by mul, parsed with the invariant culture,
                            // so a read of 1234 with mul "0.1" is stored as 123.4. An empty or
                            // absent mul means 1 and leaves the text as read.
                            double fMul = Convert.ToDouble(mul, NumberFormatInfo.InvariantInfo);
                            if (fMul != 1)
                            {
                                double fValue = Convert.ToDouble(ItemToRead.GetAttribute(readAttr), NumberFormatInfo.InvariantInfo);
                                fValue = fValue * fMul;
                                ItemToRead.SetAttribute(readAttr, fValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            }
                            System.Threading.Thread.Sleep(pauseTime);
                            // Step counts only successful items, so the last reported value can
                            // stay below the list length.
                            if (progress != null)
                                progress.Report(++Step);
                            // Leaves the retry loop after the first successful attempt.
                            break;
                        }
                        catch (Exception e) when (ignoreException || i < Retries - 1)
                        {
                            // The catch filter admits every attempt but the last, and admits the
                            // last only when ignoreException is set. A caught last failure is
                            // recorded under the original item's number; earlier ones wait
                            // WaitToRetry before trying again.
                            if (i == Retries - 1)
                            {
                                exceptions.Add(new Exception("Параметр: " + item.GetAttribute("number") + "\r\n" + e.Message));
                            }
                            else Thread.Sleep(WaitToRetry);
                        }
                }

                // Each error is prefixed with an asterisk and followed by a blank line, and all go
                // into one box whose title carries the setup caption only when
                // enableWriteSetupNumber is set.
                if (exceptions.Any() && exceptions.Any())
                {
                    string message = "";
                    foreach (var ex in exceptions)
                    {
                        message += "*" + ex.Message;
                        message += "\r\n";
                        message += "\r\n";
                    }
                    MessageBox.Show(message, setupCaption + " Ошибки чтения", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                return true;
            }
            catch (DeviceIsNotRespondingException e) when (ignoreException)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (OperationCanceledException)
            {
                // Disconnects before rethrowing, so the feeder needs a fresh Init before further
                // use.
                Uninit();
                throw new OperationCanceledException("Процесс отменён!");
            }
            catch (Exception e) when (ignoreException)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return false;
        }

        /// <summary>
        /// This is the overload the XML transfers use for uint8 items and for the setup write at
        /// address 109.
        /// </summary>
        public void WriteByte(UInt16 addr, byte value, byte index = 0)
        {
            _comm.WriteByte(addr, index, value);
        }

        public void WriteCommandWord(ushort word, ushort speed)
        {
            _comm.WriteCommandWord(word, speed);

        }

        /// <summary>
        /// UpdateAddress runs either way, but its result is sent only when enableWriteSetupNumber
        /// is false. Each attempt sits inside WriteWithRetry, so one call can make three tries.
        /// </summary>
        public void WriteUInt16(UInt16 addr, UInt16 value, byte index = 0)
        {           
            WriteWithRetry(() =>
            {
                var updatedAddress = UpdateAddress(addr);
                _comm.WriteUInt16(enableWriteSetupNumber ? addr : updatedAddress, index, value);
            });
        }

        public void WriteUInt32(UInt16 addr, uint value, byte index = 0)
        {
            WriteWithRetry(() =>
            {
                var updatedAddress = UpdateAddress(addr);
                _comm.WriteUInt32(enableWriteSetupNumber ? addr : updatedAddress, index, value);
            });
        }

        public void WriteInt16(UInt16 addr, short value, byte index = 0)
        {            
            WriteWithRetry(() =>
            {
                var updatedAddress = UpdateAddress(addr);
                _comm.WriteInt16(enableWriteSetupNumber ? addr : updatedAddress, index, value);
            });            
        }

        public void WriteInt32(UInt16 addr, int value, byte index = 0)
        {
            WriteWithRetry(() =>
            {
                var updatedAddress = UpdateAddress(addr);
                _comm.WriteInt32(enableWriteSetupNumber ? addr : updatedAddress, index, value);
            });
        }

        /// <summary>
        /// Если два первых разряда адреса во втором наборе находится в промежутке от 00 до 0E, то оставлять их, если первый разряд равен 0, то заменять на 1.
        /// </summary>
        public static UInt16 UpdateAddress(UInt16 address)
        {
            // For example, 300 is 0x012C, and its first two hex digits, 0x01, fall in range, so it
            // becomes 0x112C (4396); 0x0F00 gives 0x0F and stays. In effect, any address whose
            // first hex digit is 0 and second is not F gains 0x1000.
            int firstTwoNumbers = GetFirstTwoDigits(address);
            if (firstTwoNumbers >= 0x00 && firstTwoNumbers <= 0x0E)
                return ReplaceFirstDigitIfZero(address);
            else
                return address;
        }

        /// <summary>
        /// Метод для возврата первых двух цифр адреса
        /// </summary>
        public static int GetFirstTwoDigits(uint address)
        {
            // Formats as at least four upper-case hex digits and parses the first two back; a
            // UInt16 always gives exactly four, so 0x00A5 yields 0x00.
            return Convert.ToInt32(address.ToString("X4").Substring(0, 2), 16);
        }

        /// <summary>
        /// Метод для замены первого разряда адреса, если ноль
        /// </summary>
        public static UInt16 ReplaceFirstDigitIfZero(ushort input)
        {
            // For example, 0x0E10 gives "0E10", then "1E10", parsed back as 0x1E10; a value whose
            // first hex digit is not zero comes back unchanged.
            string hex = input.ToString("X4");

            if (hex[0] == '0')
                hex = '1' + hex.Substring(1);

            return Convert.ToUInt16(hex, 16);
        }

        /// <summary>
        /// Mirrors ReadWithRetry: up to three attempts 200 ms apart, with the last failure wrapped
        /// in a write error that keeps the original as inner exception.
        /// </summary>
        private void WriteWithRetry(Action writeAction)
        {
            for (int retryCount = 0; retryCount < MaxRetries; retryCount++)
            {
                try
                {
                    writeAction();                    
                    break;
                }
                catch (Exception e)
                {
                    if (retryCount == MaxRetries - 1)
                        throw new Exception("Ошибка записи", e);

                    Task.Delay(DelayTimeout).Wait();
                }
            }
        }


        private delegate void StepDelegate(ProgressBar control);
        /// <summary>
        /// Called from another thread, it marshals itself onto the control's UI thread through
        /// Invoke; on that thread it advances the bar by its Step.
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

        private const int MaxRetries = 3;
        private const int DelayTimeout = 200;

        public bool WriteXmlData(
            XmlElement[] list,
            CancellationToken token,
            IProgress<int> progress = null,
            bool isSetup1 = true
            )
        {
            return WriteXmlData(list, progress, isSetup1, token);
        }

        /// <summary>
        /// Follows the same outer flow as ReadXmlData: set the setup, pause, walk the items with
        /// per-item retries, show the gathered errors and return true. Unlike the read, every
        /// exception other than cancellation is caught here, shown, and turned into false.
        /// </summary>
        public bool WriteXmlData(
            XmlElement[] list,
            IProgress<int> progress,
            bool isSetup1,
            CancellationToken token,
            ISpecificAction action = null
            )
        {
            int Step = 0;
            // Values come from read for setup 1 and read1 for setup 2, so writing a setup after
            // reading it sends the read values back.
            var readAttr = isSetup1 ? "read" : "read1";
            var setupCaption = isSetup1 ? "Набор 1:" : "Набор 2:";
            if (enableWriteSetupNumber == false)
                setupCaption = "";
            try
            {
                List<Exception> exceptions = new List<Exception>();
                if (enableWriteSetupNumber)
                {
                    WriteByte((ushort)109, (byte)(isSetup1 ? 1 : 2), 0);
                }
                Thread.Sleep(pauseTime);
                foreach (XmlElement item in list)
                {
                    // dec lives outside the attempt so the error check below can see it; it is
                    // still 0 if an attempt fails before parsing.
                    ushort dec = 0;
                    token.ThrowIfCancellationRequested();
                    for (int i = 0; i < Retries; i++)
                    {
                        var element = item;
                        // valueText comes from the item passed in, before ref resolution, and is
                        // used only in the error text.
                        string valueText = "";
                        try
                        {
                            valueText = element.GetAttribute(readAttr);
                            // For an item whose modify is "НЕТ", continue only advances the retry
                            // counter, so the loop ends with no write and no progress report.
                            if (element.GetAttribute("modify") == "НЕТ")                            
                                continue;

                            string itemRef = element.GetAttribute("ref");
                            if (!string.IsNullOrEmpty(itemRef))
                            {
                                XmlElement refElement = (XmlElement)element.OwnerDocument.SelectSingleNode("//item[@number='" + itemRef + "']");
                                if (refElement != null)
                                    element = refElement;
                            }
                            string type = element.GetAttribute("type");
                            dec = ushort.Parse(element.GetAttribute("dec"));
                            double doubleValue = 0;
                            // A write happens only when the referenced element's value parses as
                            // an invariant float; otherwise nothing is sent, yet the item still
                            // counts as done.
                            if (double.TryParse(element.GetAttribute(readAttr), System.Globalization.NumberStyles.Float, NumberFormatInfo.InvariantInfo, out doubleValue))
                            {
                                string mul = element.GetAttribute("mul");
                                if (mul == "" || mul == null)
                                    mul = "1";
                                double fMul = Convert.ToDouble(mul, NumberFormatInfo.InvariantInfo);
                                if (fMul != 1)
                                {
                                    // Undoes the scaling applied by ReadXmlData: a shown 123.4
                                    // with mul "0.1" becomes 1234 before conversion.
                                    doubleValue /= fMul;
                                }

                                var regidx = element.GetAttribute("regidx");
                                token.ThrowIfCancellationRequested();
                                byte index;
                                byte.TryParse(regidx, out index);

                                // Convert rounds the double to the nearest integer, ties to even,
                                // and throws OverflowException when it is out of range for the
                                // type; that failure is retried like any other.
                                if (String.Compare(type, "uint8", true) == 0)
                                {
                                    WriteByte(dec, Convert.ToByte(doubleValue), index);
                                }
                                else if (String.Compare(type, "uint16", true) == 0)
                                {
                                    WriteUInt16(dec, Convert.ToUInt16(doubleValue), index);
                                }
                                else if (String.Compare(type, "uint32", true) == 0)
                                {
                                    WriteUInt32(dec, Convert.ToUInt32(doubleValue), index);
                                }
                                else if (String.Compare(type, "int16", true) == 0)
                                {
                                    WriteInt16(dec, Convert.ToInt16(doubleValue), index);
                                }
                                else if (String.Compare(type, "int32", true) == 0)
                                {
                                    WriteInt32(dec, Convert.ToInt32(doubleValue), index);
                                }

                                if (action != null)
                                    action.Do(dec, index).Wait(token);
                            }

                            System.Threading.Thread.Sleep(pauseTime);
                            if (progress != null)
                                progress.Report(++Step);
                            break;
                        }
                        catch (Exception e)
                        {
                            if (i == Retries - 1)
                            {
                                // On the last attempt the failure is recorded unless dec is 265
                                // and the value text contains "50"; that combination is dropped
                                // without a message.
                                if ((dec != 265) || (!valueText.Contains("50")))
                                    exceptions.Add(new Exception("Параметр: " + item.GetAttribute("number") + "\r\nЗаписываемое значение: " + valueText + "\r\n" + e.Message));
                            }
                            else Thread.Sleep(WaitToRetry);
                        }
                    }
                }

                if (exceptions.Any())
                {
                    string message = "";
                    foreach (var ex in exceptions)
                    {
                        message += "*" + ex.Message;
                        message += "\r\n";
                        message += "\r\n";
                    }
                    MessageBox.Show(message, setupCaption + " Ошибки записи", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return true;
            }
            catch (DeviceIsNotRespondingException e)
            {
                MessageBox.Show(e.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (OperationCanceledException)
            {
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
        /// Goes through WriteInt32, so with enableWriteSetupNumber false, address 109 (0x006D) is
        /// remapped to 0x106D (4205). The XML transfers instead write 109 unchanged through
        /// WriteByte.
        /// </summary>
        public void SetChangeingSetup(int number)
        {
            WriteInt32(109, number);
        }
        public void SetChangeingSetup(SetupN number)
        {
            WriteInt32(109, (int)number);
        }

        /// <summary>
        /// Reads address 99 with retry and without any address remapping.
        /// </summary>
        public int GetActiveSetup()
        {
            return ReadUInt16(99);
        }
    }


    /// <summary>
    /// Holds one serial port's settings, an offline flag and its XML element as public fields, none
    /// of which is checked here.
    /// </summary>
    public class Port : IPort
    {
        public string portname;
        public int baud;
        public Parity parity;
        public int databits;
        public StopBits stopbits;

        public bool isOffline = false;
        public XmlElement xml;

        /// <summary>
        /// A case-insensitive linear search of Program.ports that returns the first match, or null
        /// when no name matches.
        /// </summary>
        public static Port getPort(string name)
        {
            for (int i = 0; i < Program.ports.Count; i++)
            {
                if (String.Compare(Program.ports[i].portname, name, true) == 0)
                    return Program.ports[i];
            }
            return null;
        }
    }
}
