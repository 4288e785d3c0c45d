/*
 * Talks Modbus RTU to a device through OsmModbusController's ModbusDriver, connecting in the
 * constructor and disconnecting on Dispose or Disconnect. Each typed read or write first calls
 * SetIndex, which, depending on deviceType, writes the requested index to register 0x0008 before
 * the access itself. Writes go through WriteWithTimeout and so are bounded in time, while reads
 * block for as long as the driver takes. The command and status words are plain 16-bit register
 * accesses at fixed addresses with index 0.
 */
using System;
using System.Windows.Controls;
using OsmModbusController;
using System.IO.Ports;
using System.Threading.Tasks;

namespace Configurator.Communications
{
    public class ModbusRTUCommunication : IFVCSerialCommunication, IDisposable
    {
        private readonly ModbusDriver _modbusDriver;
        /// <summary>
        /// Converted with Convert.ToByte at most calls, which throws OverflowException for
        /// addresses outside 0–255.
        /// </summary>
        private readonly int slaveAddress;
        private readonly DeviceType deviceType;

        /// <summary>
        /// Bounds WriteWithTimeout in milliseconds. It stays 500, because the constructor's timeout
        /// argument goes only to the driver's TimeOut.
        /// </summary>
        int timeout = 500;

        public ModbusRTUCommunication(DeviceType deviceType, string portname, int baud, Parity parity, int databits, 
            StopBits stopbits, int address, int timeout)
        {
            this.slaveAddress = address;
            this.deviceType = deviceType;

            _modbusDriver = new ModbusDriver(portname, baud, parity, databits, stopbits);
            _modbusDriver.TimeOut = timeout;
            _modbusDriver.Connect();
        }

        /// <summary>
        /// Writes the index to register 0x0008 for fvc1, fvc3 and any type not listed, including
        /// Undefined, while the four m01 types skip it. The literal 0x0008 is an int, so the int
        /// WriteByte overload is chosen; that overload writes directly and does not call SetIndex
        /// again.
        /// </summary>
        private void SetIndex(byte index)
        {
            switch (deviceType)
            {
                case DeviceType.fvc1:
                    WriteByte(0x0008, 0, index);
                    break;
                case DeviceType.fvc3:
                    WriteByte(0x0008, 0, index);
                    break;
                case DeviceType.fvc_m01:
                    return;
                case DeviceType.fvc3_m01:
                case DeviceType.fvc0_m01:
                case DeviceType.VFD1_m01:
                    return;
                default:
                    WriteByte(0x0008, 0, index);
                    break;
            }
        }


        /// <summary>
        /// Goes straight to the holding register, with no index step and no WriteWithTimeout.
        /// Convert.ToUInt16 throws OverflowException when addr is outside 0–65535.
        /// </summary>
        public void WriteByte(int addr, byte index, byte value)
        {

            _modbusDriver.HoldingRegister.WriteByte(Convert.ToByte(slaveAddress), Convert.ToUInt16(addr), value);
        }

        #region Read Values

        public byte ReadByte(UInt16 addr, byte index = 0)
        {
            // Index selection is a separate bus write done first, so if it throws, the read never
            // happens.
            SetIndex(index);

            return _modbusDriver.HoldingRegister.ReadByte(Convert.ToByte(slaveAddress), addr);
        }

        public UInt16 ReadUInt16(UInt16 addr, byte index = 0)
        {
            SetIndex(index);

            return _modbusDriver.HoldingRegister.ReadUInt16(Convert.ToByte(slaveAddress), addr);
        }

        public UInt32 ReadUInt32(UInt16 addr, byte index = 0)
        {
            SetIndex(index);

            return _modbusDriver.HoldingRegister.ReadUInt32(Convert.ToByte(slaveAddress), addr);
        }

        public Int16 ReadInt16(UInt16 addr, byte index = 0)
        {
            SetIndex(index);

            return _modbusDriver.HoldingRegister.ReadInt16(Convert.ToByte(slaveAddress), addr);
        }

        public Int32 ReadInt32(UInt16 addr, byte index = 0)
        {
            SetIndex(index);

            return _modbusDriver.HoldingRegister.ReadInt32(Convert.ToByte(slaveAddress), addr);
        }

        public String ReadString(UInt16 startAddress, Byte index, Int32 length)
        {
            SetIndex(index);

            // Reads one 32-bit value. On a little-endian host GetBytes puts the low byte first and
            // the reverse restores high-first order, so 0x41424344 decodes as "ABCD".
            byte[] data = BitConverter.GetBytes(_modbusDriver.HoldingRegister.ReadUInt32((Byte)slaveAddress, startAddress));
            Array.Reverse(data);
            return System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
        }

        #endregion

        #region Write Values


        public void WriteByte(UInt16 addr, byte index, byte value)
        {
            // SetIndex runs inside the timed action, so the index write and the value write share
            // the same 500 ms budget.
            WriteWithTimeout(() => {
                SetIndex(index);
                _modbusDriver.HoldingRegister.WriteByte(Convert.ToByte(slaveAddress), addr, value);
            },  timeout);
        }
        public void WriteUInt16(UInt16 addr, byte index, UInt16 value)
        {
            WriteWithTimeout(() => {
                SetIndex(index);
                _modbusDriver.HoldingRegister.WriteUInt16(Convert.ToByte(slaveAddress), addr, value);
            }, timeout);
        }

        public void WriteUInt32(UInt16 addr, byte index, UInt32 value)
        {
            WriteWithTimeout(() => {
                SetIndex(index);
                _modbusDriver.HoldingRegister.WriteUInt32(Convert.ToByte(slaveAddress), addr, value);
            }, timeout);
        }

        public void WriteInt16(UInt16 addr, byte index, Int16 value)
        {
            WriteWithTimeout(() => {
                SetIndex(index);
                _modbusDriver.HoldingRegister.WriteInt16(Convert.ToByte(slaveAddress), addr, value);
            }, timeout);
        }

        public void WriteInt32(UInt16 addr, byte index, Int32 value)
        {
            WriteWithTimeout(() => {
                SetIndex(index);
                _modbusDriver.HoldingRegister.WriteInt32(Convert.ToByte(slaveAddress), addr, value);
            }, timeout);
        }

        /// <summary>
        /// Runs the action on the thread pool and waits up to timeout ms. On expiry it throws
        /// TimeoutException while the task keeps running in the background; a failure within the
        /// time surfaces as an AggregateException from Wait.
        /// </summary>
        private void WriteWithTimeout(Action writeAction, int timeout)
        {
            if (!Task.Run(writeAction).Wait(timeout))
                throw new TimeoutException("Прибор не отвечает");
        }


        #endregion

        /// <summary>
        /// Dispose and Disconnect both just disconnect the driver.
        /// </summary>
        public void Dispose()
        {
            _modbusDriver.Disconnect();
        }

        public void Disconnect()
        {
            _modbusDriver.Disconnect();
        }

        #region командное и слово состояния
        public void WriteCommandWord(UInt16 word, UInt16 speed)
        {
            // Writes the command word to register 0xc34f (49999) through the timed write path,
            // with index 0.
            WriteUInt16(0xc34f, 0, word);
        }
        public UInt16 ReadStatusWord()
        {
            // Reads register 0xc417, which is 50199, the same number FCCommunication passes for
            // its status read.
            return ReadUInt16(0xc417, 0);
        }
        #endregion
    }
}
