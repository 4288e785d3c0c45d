using System;
using System.IO.Ports;
using Modbus.Device;
using OsmModbusController;
using OsmModbusController.Exceptions;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;

namespace Configurator
{
	public class DataFeeder
	{
	    /// <summary>
	    /// Null until Init runs, so calling any wrapper before Init throws NullReferenceException.
	    /// Uninit catches that exception and shows it.
	    /// </summary>
	    private ModbusDriver _modbusDriver;

        /// <summary>
        /// Kept as int and converted with Convert.ToByte on every call, so a value above 255 passes
        /// Init but throws OverflowException on the first read or write.
        /// </summary>
        private int slaveAddress;

		public DataFeeder()
		{
		    
		}

        /// <summary>
        /// bSilent suppresses the message boxes and leaves only the false result. Timeout and
        /// address are set before Connect. If Connect throws, _modbusDriver still holds the new,
        /// unconnected driver.
        /// </summary>
        public bool Init(string portname, int baud, Parity parity, int databits, StopBits stopbits, int address, int timeout, bool bSilent = false)
		{
            if (string.IsNullOrEmpty(portname))
            {
                if(!bSilent)
                    MessageBox.Show("Порт не задан", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

		    try
		    {
                _modbusDriver=new ModbusDriver(portname, baud, parity, databits, stopbits);
                _modbusDriver.TimeOut = timeout;
			    slaveAddress = address;
                _modbusDriver.Connect();
                return true;
            }
		    catch(Exception ex)
		    {
		        if (!bSilent)
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
		    }
            return false;
		}

        /// <summary>
        /// Errors are shown, not rethrown. The driver field is kept, so a later Init simply
        /// replaces it.
        /// </summary>
        public void Uninit()
		{
		    try
		    {
                _modbusDriver.Disconnect();
		    }
		    catch (Exception ex)
		    {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
		    }
		}

		/// <summary>
		/// Works without Init. It opens a separate SerialPort with the given settings, wraps it in
		/// an RTU master, writes coil 0x40 on the given slave, and disposes both. Any failure,
		/// including an address above 255, is shown and gives false.
		/// </summary>
		public bool EnableEepromWrite(string portname, int baud, Parity parity, int databits, StopBits stopbits, int address, int timeout)
		{
            try
            {
                // создаем объект порта
                using (var port = new SerialPort(portname))
                {
                    port.BaudRate = baud;
                    port.DataBits = databits;
                    port.Parity = parity;
                    port.StopBits = stopbits;
                    port.ReadTimeout = timeout;
                    port.WriteTimeout = timeout;
                    port.Open();

                    using (IModbusSerialMaster master = ModbusSerialMaster.CreateRtu(port))
                    {
                        master.WriteSingleCoil(Convert.ToByte(address), 0x40, true);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
		}

		/// <summary>
		/// This int overload swallows write and no-response exceptions after showing them. Other
		/// exceptions still propagate, such as OverflowException from an addr outside 0..65535. The
		/// XML methods pass a ushort and so bind to the unguarded overload further down.
		/// </summary>
		public void WriteByte(int addr, byte value)
		{
		    try
		    {
                _modbusDriver.HoldingRegister.WriteByte(Convert.ToByte(slaveAddress), Convert.ToUInt16(addr), value);
            }
		    catch (RegisterWritingException ex)
		    {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
		    }
            catch (DeviceIsNotRespondingException ex)
		    {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
		    }
		}

        /// <summary>
        /// The read wrappers add nothing but the stored slave address. Driver exceptions reach the
        /// caller unchanged.
        /// </summary>
        public byte ReadByte(ushort addr)
        {
            return _modbusDriver.HoldingRegister.ReadByte(Convert.ToByte(slaveAddress), addr);
		}

		public ushort ReadUInt16(ushort addr)
		{
		    return _modbusDriver.HoldingRegister.ReadUInt16(Convert.ToByte(slaveAddress), addr);
		}

		public uint ReadUInt32(ushort addr)
		{
            return _modbusDriver.HoldingRegister.ReadUInt32(Convert.ToByte(slaveAddress), addr);
		}

        public short ReadInt16(ushort addr)
        {
            return _modbusDriver.HoldingRegister.ReadInt16(Convert.ToByte(slaveAddress), addr);
        }

        public int ReadInt32(ushort addr)
        {
            return _modbusDriver.HoldingRegister.ReadInt32(Convert.ToByte(slaveAddress), addr);
        }

        public bool ReadXmlData(XmlElement[] list)
        {
            return ReadXmlData(list, null);
        }

        /// <summary>
        /// If the element has a non-empty "ref", the first item anywhere in the owning document
        /// whose "number" equals it is used instead. For example, ref="12" reads from item
        /// number="12". When no such item exists, the element itself is read. An absent attribute
        /// yields an empty string.
        /// </summary>
        public static string GetItemAttribute(XmlElement element, string attribute)
        {
            var target = element;
            var refnum = target.GetAttribute("ref");
            if (!string.IsNullOrEmpty(refnum))
            {
                var xref = (XmlElement)target.OwnerDocument.SelectSingleNode("//item[@number='" + refnum + "']");
                if(xref!=null)
                    target = xref;
            }
            return target.GetAttribute(attribute);    
        }

        /// <summary>
        /// Resolves "ref" the same way, so setting an attribute through a referencing element
        /// changes the shared target item.
        /// </summary>
        public static void SetItemAttribute(XmlElement element, string attribute, string value)
        {
            var target = element;
            var refnum = target.GetAttribute("ref");
            if (!string.IsNullOrEmpty(refnum))
            {
                var xref = (XmlElement)target.OwnerDocument.SelectSingleNode("//item[@number='" + refnum + "']");
                if (xref != null)
                    target = xref;
            }
            target.SetAttribute(attribute, value);
        }

        /// <summary>
        /// Per element, it resolves "ref" inline, optionally writes a selector, reads by "type" and
        /// stores the text in "read", then applies "mul". A RegisterReadingException skips only
        /// that element and its progress step. Any other exception ends the whole pass.
        /// </summary>
        public bool ReadXmlData(XmlElement[] list, ProgressBar pb)
        {
            try
            {
                foreach (var el in list)
                {
                    try
                    {
                        var element = el;

                        var refnum = element.GetAttribute("ref");
                        if (!string.IsNullOrEmpty(refnum))
                        {
                            var xref = (XmlElement) element.OwnerDocument.SelectSingleNode("//item[@number='" + refnum + "']");
                            if(xref!=null)
                                element = xref;
                        }

                        var type = element.GetAttribute("type");
                        // A missing or non-numeric "dec" throws FormatException. That is caught by
                        // the outer handler, so the remaining elements are not read.
                        var dec = ushort.Parse(element.GetAttribute("dec"));

                        var reg = element.GetAttribute("reg");
                        var regidx = element.GetAttribute("regidx");
                        // Both attributes are needed. The regidx byte is written to register reg
                        // before the value read, through the ushort WriteByte, so its failures are
                        // not caught per element.
                        if (!string.IsNullOrEmpty(reg) && !string.IsNullOrEmpty(regidx))
                        {
                            WriteByte(ushort.Parse(reg), byte.Parse(regidx));
                        }

                        // Type names match case-insensitively. An unknown type leaves "read" as it
                        // was.
                        if (string.Compare(type, "uint8", true) == 0)
                        {
                            element.SetAttribute("read", ReadByte(dec).ToString());
                        }
                        else if (string.Compare(type, "uint16", true) == 0)
                        {
                            element.SetAttribute("read", ReadUInt16(dec).ToString());
                        }
                        else if (string.Compare(type, "uint32", true) == 0)
                        {
                            element.SetAttribute("read", ReadUInt32(dec).ToString());
                        }
                        else if (string.Compare(type, "int16", true) == 0)
                        {
                            element.SetAttribute("read", ReadInt16(dec).ToString());
                        }
                        else if (string.Compare(type, "int32", true) == 0)
                        {
                            element.SetAttribute("read", ReadInt32(dec).ToString());
                        }

                        var mul = Convert.ToDouble(element.GetAttribute("mul"), NumberFormatInfo.InvariantInfo);
                        if (mul != 1d)
                        {
                            // Reads back the text just stored. For example, a raw 250 with mul 0.1
                            // becomes 25.
                            var val = Convert.ToDouble(element.GetAttribute("read"), NumberFormatInfo.InvariantInfo);
                            val *= mul;
                            // Invariant culture keeps '.' as the decimal point, matching what
                            // WriteXmlData parses back.
                            element.SetAttribute("read",val.ToString(CultureInfo.InvariantCulture));
                        }
                       
                        if (pb != null)
                            StepPB(pb);
                    }
                    catch (RegisterReadingException)
                    {
                    }
                }
                // True even when some elements were skipped by RegisterReadingException.
                return true;
            }
            catch (DeviceIsNotRespondingException ex)
            {
                // A silent device stops at the first element it fails on, and later elements keep
                // their old "read" values.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);    
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// The ushort overloads forward to the driver and let every exception through. The XML
        /// methods rely on that so their per-element catches can act.
        /// </summary>
        public void WriteByte(ushort addr, byte value)
        {
            _modbusDriver.HoldingRegister.WriteByte(Convert.ToByte(slaveAddress), addr, value);
        }

        public void WriteUInt16(ushort addr, UInt16 value)
        {
            _modbusDriver.HoldingRegister.WriteUInt16(Convert.ToByte(slaveAddress), addr, value);
        }

        public void WriteUInt32(ushort addr, UInt32 value)
        {
            _modbusDriver.HoldingRegister.WriteUInt32(Convert.ToByte(slaveAddress), addr, value);
        }

        public void WriteInt16(ushort addr, Int16 value)
        {
            _modbusDriver.HoldingRegister.WriteInt16(Convert.ToByte(slaveAddress), addr, value);
        }

        public void WriteInt32(ushort addr, Int32 value)
        {
            _modbusDriver.HoldingRegister.WriteInt32(Convert.ToByte(slaveAddress), addr, value);
        }

        public bool WriteXmlData(XmlElement[] list)
        {
            return WriteXmlData(list, null);
        }

        #region Patch NET2

        /// <summary>
        /// Needed because the XML methods may run on a worker thread while the ProgressBar belongs
        /// to the UI thread.
        /// </summary>
        private delegate void StepDelegate(ProgressBar control);

        /// <summary>
        /// When called off the UI thread, it re-enters itself on that thread through the
        /// synchronous Invoke. PerformStep then advances by the bar's Step value.
        /// </summary>
        public void StepPB(ProgressBar control)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new StepDelegate(StepPB), new object[]{ control });
                return;
            }

            control.PerformStep();
        }

        #endregion

        /// <summary>
        /// Mirrors ReadXmlData in reverse: it parses "write", divides by "mul", optionally writes
        /// the selector, then writes the converted value. A RegisterWritingException skips the
        /// element but keeps its "write" text. Other exceptions abort the remaining list.
        /// </summary>
        public bool WriteXmlData(XmlElement[] list, ProgressBar pb)
        {
            try
            {
                foreach (var el in list)
                {
                    try
                    {
                        var element = el;

                        var refnum = element.GetAttribute("ref");
                        if (!string.IsNullOrEmpty(refnum))
                        {
                            var xref = (XmlElement)element.OwnerDocument.SelectSingleNode("//item[@number='" + refnum + "']");
                            if(xref!=null)
                                element = xref;
                        }
                        
                        var type = element.GetAttribute("type");
                        // Parsed before "write" is checked, so an element without "dec" ends the
                        // pass even if it has nothing to write.
                        var dec = ushort.Parse(element.GetAttribute("dec"));

                        double val = 0;
                        // ',' counts as the decimal point, as the value editor lets it through.
                        if (double.TryParse(element.GetAttribute("write").Replace(',', '.'), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out val))
                        {
                            // Dividing undoes the scaling applied on read. For example, write
                            // "2,5" with mul 0.1 becomes 25 (floating point gives
                            // 25.000000000000004, which the Convert calls round).
                            var mul = Convert.ToDouble(element.GetAttribute("mul"), NumberFormatInfo.InvariantInfo);
                            if(mul!=1d)
                                val /= mul;

                            // The selector write happens only when there is a value to write.
                            var reg = element.GetAttribute("reg");
                            var regidx = element.GetAttribute("regidx");
                            if (!string.IsNullOrEmpty(reg) && !string.IsNullOrEmpty(regidx))
                            {
                                WriteByte(ushort.Parse(reg), byte.Parse(regidx));
                            }

                            if (string.Compare(type, "uint8", true) == 0)
                            {
                                // Convert.To* rounds to the nearest integer, with midpoints going
                                // to even. Out-of-range results throw OverflowException, which the
                                // outer handler catches, ending the pass.
                                WriteByte(dec, Convert.ToByte(val));
                            }
                            else if (string.Compare(type, "uint16", true) == 0)
                            {
                                WriteUInt16(dec, Convert.ToUInt16(val));
                            }
                            else if (string.Compare(type, "uint32", true) == 0)
                            {
                                WriteUInt32(dec, Convert.ToUInt32(val));
                            }
                            else if (string.Compare(type, "int16", true) == 0)
                            {
                                WriteInt16(dec, Convert.ToInt16(val));
                            }
                            else if (string.Compare(type, "int32", true) == 0)
                            {
                                WriteInt32(dec, Convert.ToInt32(val));
                            }
                            // Cleared only after the write call returns, so a later pass does not
                            // resend it. This also happens for an unknown type, where nothing was
                            // sent.
                            element.SetAttribute("write", "");
                        }

                        // The bar steps even when "write" did not parse, so it counts elements
                        // rather than writes.
                        if (pb != null)
                           StepPB(pb);
                    }
                    catch (RegisterWritingException)
                    {
                    }
                }
                // True even when elements were skipped or had nothing to write.
                return true;
            }
            catch (DeviceIsNotRespondingException ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }
    }
}
