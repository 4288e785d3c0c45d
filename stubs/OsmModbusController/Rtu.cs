// Stand-in code (not the outside library's): Modbus RTU framing shared by the stub masters
// (OsmModbusController, Modbus.Device) and the stand-in drive: CRC16 and frame exchange by polling
// the serial port (Mono never raises SerialPort.DataReceived).
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace OsmModbusController
{
    internal static class Rtu
    {
        /// <summary>CRC16 (polynomial 0xA001, start 0xFFFF) of the first count bytes.</summary>
        public static ushort Crc(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        /// <summary>Frame of the given bytes with the CRC appended, low byte first.</summary>
        public static byte[] Frame(params byte[] pdu)
        {
            var frame = new byte[pdu.Length + 2];
            Array.Copy(pdu, frame, pdu.Length);
            var crc = Crc(pdu, pdu.Length);
            frame[pdu.Length] = (byte)crc;
            frame[pdu.Length + 1] = (byte)(crc >> 8);
            return frame;
        }

        public static bool CrcOk(byte[] frame, int count)
        {
            if (count < 4) return false;
            var crc = Crc(frame, count - 2);
            return frame[count - 2] == (byte)crc && frame[count - 1] == (byte)(crc >> 8);
        }

        /// <summary>Reads count bytes into buf at offset, polling until the deadline. False when time ran out.</summary>
        public static bool Read(SerialPort port, byte[] buf, int offset, int count, DateTime deadline)
        {
            while (count > 0)
            {
                int available = port.BytesToRead;
                if (available > 0)
                {
                    int n = port.Read(buf, offset, Math.Min(available, count));
                    offset += n;
                    count -= n;
                    continue;
                }
                if (DateTime.UtcNow >= deadline) return false;
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>
        /// Sends a request frame and returns the whole reply frame (normal or exception reply), or null
        /// when no complete reply came within timeoutMs. A reply with a bad CRC or from another slave
        /// throws IOException.
        /// </summary>
        public static byte[] Exchange(SerialPort port, byte[] request, int timeoutMs)
        {
            port.DiscardInBuffer();
            port.Write(request, 0, request.Length);
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);

            var head = new byte[3];
            if (!Read(port, head, 0, 3, deadline)) return null;
            int length;
            if ((head[1] & 0x80) != 0) length = 5;              // exception reply
            else if (head[1] == 3 || head[1] == 4) length = 5 + head[2]; // byte count follows
            else length = 8;                                      // 05, 06, 16: echo of address and value/count
            var reply = new byte[length];
            Array.Copy(head, reply, 3);
            if (!Read(port, reply, 3, length - 3, deadline)) return null;
            if (!CrcOk(reply, length))
                throw new IOException("Ошибка контрольной суммы ответа");
            if (reply[0] != request[0] || (reply[1] & 0x7F) != request[1])
                throw new IOException("Ответ не на этот запрос");
            return reply;
        }
    }
}
