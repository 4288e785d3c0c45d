// Stand-in for the outside Modbus RTU master library: ModbusDriver, a Modbus RTU master over
// System.IO.Ports.SerialPort (holding registers: read 03, write 06 and 16). Only what callers use.
using System;
using System.IO;
using System.IO.Ports;
using OsmModbusController.Exceptions;

namespace OsmModbusController
{
    public class ModbusDriver
    {
        private readonly SerialPort _port;

        public ModbusDriver(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            _port = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
            HoldingRegister = new HoldingRegister(this);
        }

        /// <summary>Reply timeout in milliseconds.</summary>
        public int TimeOut { get; set; } = 1000;

        public HoldingRegister HoldingRegister { get; }

        /// <summary>Opens the serial port; throws when it cannot be opened.</summary>
        public void Connect()
        {
            if (!_port.IsOpen)
                _port.Open();
        }

        public void Disconnect()
        {
            if (_port.IsOpen)
                _port.Close();
        }

        /// <summary>One request/reply; a fault becomes the library's exception for reads or writes.</summary>
        internal byte[] Request(byte[] pdu, ushort address, bool write)
        {
            byte[] reply;
            try
            {
                lock (_port)
                    reply = Rtu.Exchange(_port, Rtu.Frame(pdu), TimeOut);
            }
            catch (IOException ex)
            {
                throw Failure(write, address, ex.Message);
            }
            if (reply == null)
                throw new DeviceIsNotRespondingException($"Прибор {pdu[0]} не отвечает");
            if ((reply[1] & 0x80) != 0)
                throw Failure(write, address, $"прибор ответил кодом исключения {reply[2]}");
            return reply;
        }

        private static Exception Failure(bool write, ushort address, string why)
        {
            return write
                ? (Exception)new RegisterWritingException($"Ошибка записи регистра {address}: {why}")
                : new RegisterReadingException($"Ошибка чтения регистра {address}: {why}");
        }
    }

    /// <summary>Holding registers of a slave: 16-bit values in one register, 32-bit values in two (high word first).</summary>
    public class HoldingRegister
    {
        private readonly ModbusDriver _driver;

        internal HoldingRegister(ModbusDriver driver)
        {
            _driver = driver;
        }

        public byte ReadByte(byte slave, ushort address) => (byte)Read(slave, address, 1)[0];
        public ushort ReadUInt16(byte slave, ushort address) => Read(slave, address, 1)[0];
        public short ReadInt16(byte slave, ushort address) => (short)Read(slave, address, 1)[0];

        public uint ReadUInt32(byte slave, ushort address)
        {
            var words = Read(slave, address, 2);
            return (uint)(words[0] << 16 | words[1]);
        }

        public int ReadInt32(byte slave, ushort address) => (int)ReadUInt32(slave, address);

        public void WriteByte(byte slave, ushort address, byte value) => WriteSingle(slave, address, value);
        public void WriteUInt16(byte slave, ushort address, ushort value) => WriteSingle(slave, address, value);
        public void WriteInt16(byte slave, ushort address, short value) => WriteSingle(slave, address, (ushort)value);
        public void WriteUInt32(byte slave, ushort address, uint value) => WriteTwo(slave, address, value);
        public void WriteInt32(byte slave, ushort address, int value) => WriteTwo(slave, address, (uint)value);

        // Function 03: read holding registers.
        private ushort[] Read(byte slave, ushort address, int count)
        {
            var reply = _driver.Request(new byte[] { slave, 3, (byte)(address >> 8), (byte)address, 0, (byte)count }, address, false);
            if (reply[2] != count * 2)
                throw new RegisterReadingException($"Ошибка чтения регистра {address}: неверная длина ответа");
            var words = new ushort[count];
            for (int i = 0; i < count; i++)
                words[i] = (ushort)(reply[3 + 2 * i] << 8 | reply[4 + 2 * i]);
            return words;
        }

        // Function 06: write single register.
        private void WriteSingle(byte slave, ushort address, ushort value)
        {
            _driver.Request(new byte[] { slave, 6, (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value }, address, true);
        }

        // Function 16: write multiple registers (two: high word, low word).
        private void WriteTwo(byte slave, ushort address, uint value)
        {
            _driver.Request(new byte[] { slave, 16, (byte)(address >> 8), (byte)address, 0, 2, 4,
                (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, address, true);
        }
    }
}
