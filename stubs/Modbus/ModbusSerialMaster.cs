// Stand-in for the outside Modbus library (Modbus.Device API shape): an RTU master over a SerialPort
// the caller opened, with the one call the code makes, WriteSingleCoil (function 05).
using System;
using System.IO;
using System.IO.Ports;
using OsmModbusController;

namespace Modbus.Device
{
    public interface IModbusSerialMaster : IDisposable
    {
        void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value);
    }

    public sealed class ModbusSerialMaster : IModbusSerialMaster
    {
        private readonly SerialPort _port;

        private ModbusSerialMaster(SerialPort port)
        {
            _port = port;
        }

        public static IModbusSerialMaster CreateRtu(SerialPort serialPort) => new ModbusSerialMaster(serialPort);

        /// <summary>Function 05; the reply timeout is the port's ReadTimeout (1 s when infinite).</summary>
        public void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value)
        {
            int timeout = _port.ReadTimeout > 0 ? _port.ReadTimeout : 1000;
            var reply = Rtu.Exchange(_port, Rtu.Frame(slaveAddress, 5, (byte)(coilAddress >> 8), (byte)coilAddress,
                (byte)(value ? 0xFF : 0), 0), timeout);
            if (reply == null)
                throw new TimeoutException($"Прибор {slaveAddress} не отвечает");
            if ((reply[1] & 0x80) != 0)
                throw new IOException($"Прибор ответил кодом исключения {reply[2]}");
        }

        /// <summary>The port belongs to the caller and stays open.</summary>
        public void Dispose()
        {
        }
    }
}
