/*
 * Talks to a device through FCprotocol's FCdriver over a serial port that the constructor opens,
 * so the port is live from construction until Dispose or Disconnect closes it. Every read and
 * write runs the driver call on the thread pool and blocks on it, so callers see a synchronous
 * API, and a driver failure surfaces as an AggregateException from Wait. Register numbers become
 * driver parameter numbers as (addr + 1) / 10. Multi-byte values are reordered between
 * BitConverter order and the order the driver carries.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FCprotocol;
using Configurator.Communications;

namespace Configurator.Communications
{
    public class FCCommunication: IFVCSerialCommunication, IDisposable
    {
        private FCdriver _fc;
        private readonly SerialPort _port;
        /// <summary>
        /// Only the low byte reaches the driver, because each call casts this value to Byte.
        /// </summary>
        private readonly UInt16 slaveAddress;

        public FCCommunication(string portname, int baud, Parity parity, int databits, StopBits stopbits, int address)
        {
            slaveAddress = (UInt16)address;

            _port = new SerialPort(   portname,
                                     baud,
                                     parity,
                                     databits,
                                     stopbits);

            _fc = new FCprotocol.FCdriver(_port);
            _fc.TimeOut = TimeSpan.FromSeconds(1);
            _port.Open();
        }
        #region Read Values

        public byte ReadByte(UInt16 addr, byte index = 0)
        {
            // The parameter number is (addr + 1) / 10 with integer division, so addr 50199 gives
            // 5020 and addr 8 gives 0.
            var t = Task.Run(() => _fc.ReadParameter((Byte)slaveAddress, index, (UInt16)((addr+1)/10), false));
            t.Wait();
            // The value comes from bytes 2 and 3 of the reply, and only the low byte of that
            // UInt16 is kept, so 0x0105 yields 0x05.
            return (byte) BitConverter.ToUInt16((t.Result ?? new Byte[1]), 2);
        }

        public UInt16 ReadUInt16(UInt16 addr, byte index = 0)
        {
            var t = Task.Run(() => _fc.ReadParameter((Byte)slaveAddress, index, (UInt16)((addr + 1 )/10), false));
            t.Wait();
            // Same offset-2 rule as ReadByte, but the full 16 bits are kept.
            return BitConverter.ToUInt16((t.Result ?? new Byte[0]), 2);
        }

        public UInt32 ReadUInt32(UInt16 addr, byte index = 0)
        {
            var t = Task.Run(() => _fc.ReadParameter((Byte)slaveAddress, index, (UInt16)((addr + 1) / 10), false));
            t.Wait();
            var data = (t.Result ?? new Byte[0]);
            // Each byte pair is swapped and then the whole array is reversed. Reply 01 02 03 04
            // becomes 02 01 04 03, then 03 04 01 02, which BitConverter on a little-endian host
            // reads as 0x02010403.
            SwapBytes(data);
            Array.Reverse(data);
            return BitConverter.ToUInt32(data, 0);
        }

        public String ReadString(UInt16 startAddress, Byte index, Int32 length)
        {

            // Unlike the numeric reads, this passes true as the driver's final flag and decodes
            // the entire reply as ASCII, one character per byte.
            var t = Task.Run(() => _fc.ReadParameter((Byte)slaveAddress, index, (UInt16)((startAddress+1)/10), true));
            t.Wait();
            var data = (t.Result ?? new Byte[0]);
            return System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
        }

        public Int16 ReadInt16(UInt16 addr, byte index = 0)
        {
            var t = Task.Run(() => _fc.ReadParameter((Byte)slaveAddress, index, (UInt16)((addr + 1)/10), false));
            t.Wait();
            return BitConverter.ToInt16((t.Result ?? new Byte[0]), 2);
        }

        public Int32 ReadInt32(UInt16 addr, byte index = 0)
        {
            var t = Task.Run(() => _fc.ReadParameter((Byte)slaveAddress, index, (UInt16)((addr + 1) / 10), false));
            t.Wait();
            var data = (t.Result ?? new Byte[0]);
            SwapBytes(data);
            Array.Reverse(data);
            return BitConverter.ToInt32(data, 0);
        }

        /// <summary>
        /// Swaps each adjacent byte pair in place and returns the same array. An odd final byte
        /// stays where it is, so [1,2,3] becomes [2,1,3].
        /// </summary>
        private byte[] SwapBytes(byte[] arr)
        {
            for (int i = 0; i < arr.Length - 1; i = i + 2)
            {
                var temp = arr[i];
                arr[i] = arr[i + 1];
                arr[i + 1] = temp;
            }
            return arr;
        }
        #endregion

        #region Write Values

        public void WriteByte(int addr, byte index, byte value)
        {
            // The byte is sent as the last of a four-byte payload, after three zeros.
            Task.Run(() => _fc.WriteParameter((Byte)slaveAddress, index, (UInt16)((addr+1)/10), false, new Byte[] { 0, 0, 0, value })).Wait();
        }
        /// <summary>
        /// Behaves like the int overload; the interface declares both address types.
        /// </summary>
        public void WriteByte(UInt16 addr, byte index, byte value)
        {
            Task.Run(() => _fc.WriteParameter((Byte)slaveAddress, index, (UInt16)((addr + 1) / 10), false, new Byte[] { 0, 0, 0, value })).Wait();
        }
        public void WriteUInt16(UInt16 addr, byte index, UInt16 value)
        {
            // On a little-endian host GetBytes puts the low byte first. The swap below sends the
            // high byte first, so 0x1234 goes out as 12 34.
            byte[] data = BitConverter.GetBytes(value);

            SwapBytes(data);

            Task.Run(() => _fc.WriteParameter((Byte)slaveAddress, index, (UInt16)((addr + 1) / 10), false, data)).Wait();
        }

        public void WriteUInt32(UInt16 addr, byte index, UInt32 value)
        {
            byte[] data = BitConverter.GetBytes(value);
            // Reversing puts the most significant byte first on a little-endian host, so
            // 0x12345678 goes out as 12 34 56 78. 32-bit writes pass true as the flag, where
            // 16-bit writes pass false.
            Array.Reverse(data);
            Task.Run(() => _fc.WriteParameter((Byte)slaveAddress, index, (UInt16)((addr + 1) / 10), true, data)).Wait();
        }

        public void WriteInt16(UInt16 addr, byte index, Int16 value)
        {
            byte[] data = BitConverter.GetBytes(value);
            SwapBytes(data);
            Task.Run(() => _fc.WriteParameter((Byte)slaveAddress, index, (UInt16)((addr + 1) / 10), false, data)).Wait();
        }

        public void WriteInt32(UInt16 addr, byte index, Int32 value)
        {
            // Same byte order and flag as WriteUInt32.
            byte[] data = BitConverter.GetBytes(value);
            Array.Reverse(data);
            Task.Run(() => _fc.WriteParameter((Byte)slaveAddress, index, (UInt16) ((addr + 1) / 10), true, data)).Wait();
        }
        #endregion
        /// <summary>
        /// Dispose and Disconnect both just close the port.
        /// </summary>
        public void Dispose()
        {
            _port.Close();
        }

        public void Disconnect()
        {
            _port.Close();
        }

        #region командное и слово состояния
        public void WriteCommandWord(ushort word, ushort speed)
        {
            // Sends the command word and the speed in one driver call and blocks until it
            // completes.
            Task.Run(() => _fc.WriteCommand((byte)slaveAddress, word, speed)).Wait();
        }
        public UInt16 ReadStatusWord()
        {
            // Passes 50199 unmapped as the parameter number, unlike the (addr + 1) / 10 mapping
            // elsewhere, and reads the status from bytes 0 and 1 of the reply's second item.
            var t = Task.Run(() => _fc.ReadParameterWithStatus((byte)slaveAddress, 0, 50199, false));
            t.Wait();
            return BitConverter.ToUInt16((t.Result.Item2 ?? new Byte[0]), 0);
        }
        #endregion
    }
}
