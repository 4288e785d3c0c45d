// Stand-in for the outside FC protocol driver library: FCdriver sends FC protocol telegrams over a
// System.IO.Ports.SerialPort and reads the reply by polling. Only the calls the code makes.
//
// Telegram (request and reply alike), 16 bytes:
//   STX (0x02), LGE (14, bytes after LGE), ADR (slave), AK (task), PNU (2 bytes, high first), IND,
//   PWE (4 bytes, high first), PCD1 (2 bytes), PCD2 (2 bytes), BCC (XOR of all bytes before it).
// AK of a request: 0 command only (PCD1 control word, PCD2 reference), 1 read value, 2 write 16-bit
// value (low word of PWE), 3 write 32-bit value, 4 read text.
// AK of a reply: 0 no parameter data, 1 16-bit value, 2 32-bit value, 4 text (4 ASCII characters in
// PWE), 7 cannot execute (error number in PWE). A reply's PCD1 is the status word, PCD2 the main
// actual value.
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace FCprotocol
{
    public class FCdriver
    {
        private const byte Stx = 0x02;
        private const int Length = 16;

        private readonly SerialPort _port;

        /// <summary>The port may be opened after construction, before the first call.</summary>
        public FCdriver(SerialPort port)
        {
            _port = port;
        }

        public TimeSpan TimeOut { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Reads a parameter value. Numbers come back as two 16-bit words in host byte order, high word
        /// first (4 bytes); text comes back as its ASCII bytes.
        /// </summary>
        public byte[] ReadParameter(byte slave, byte index, ushort pnu, bool isText)
        {
            var reply = Exchange(slave, (byte)(isText ? 4 : 1), pnu, index, 0, 0, 0);
            return Value(reply, isText);
        }

        /// <summary>Writes a parameter; data is the value with its most significant byte first (2 or 4 bytes).</summary>
        public void WriteParameter(byte slave, byte index, ushort pnu, bool isLong, byte[] data)
        {
            uint pwe = 0;
            foreach (var b in data)
                pwe = pwe << 8 | b;
            Exchange(slave, (byte)(isLong ? 3 : 2), pnu, index, pwe, 0, 0);
        }

        /// <summary>Sends the control word and the speed reference.</summary>
        public void WriteCommand(byte slave, ushort commandWord, ushort speed)
        {
            Exchange(slave, 0, 0, 0, 0, commandWord, speed);
        }

        /// <summary>
        /// Reads a parameter as ReadParameter does, and with it the drive's status: Item2 holds the
        /// status word and the main actual value, each in host byte order.
        /// </summary>
        public Tuple<byte[], byte[]> ReadParameterWithStatus(byte slave, byte index, ushort pnu, bool isText)
        {
            var reply = Exchange(slave, (byte)(isText ? 4 : 1), pnu, index, 0, 0, 0);
            var status = new byte[4];
            BitConverter.GetBytes(Word(reply, 11)).CopyTo(status, 0);
            BitConverter.GetBytes(Word(reply, 13)).CopyTo(status, 2);
            return Tuple.Create(Value(reply, isText), status);
        }

        private static byte[] Value(byte[] reply, bool isText)
        {
            if (isText)
            {
                int n = 4;
                while (n > 0 && reply[6 + n] == 0) n--;
                var text = new byte[n];
                Array.Copy(reply, 7, text, 0, n);
                return text;
            }
            var value = new byte[4];
            BitConverter.GetBytes(Word(reply, 7)).CopyTo(value, 0);
            BitConverter.GetBytes(Word(reply, 9)).CopyTo(value, 2);
            return value;
        }

        private static ushort Word(byte[] t, int at) => (ushort)(t[at] << 8 | t[at + 1]);

        private byte[] Exchange(byte slave, byte ak, ushort pnu, byte index, uint pwe, ushort pcd1, ushort pcd2)
        {
            var t = new byte[Length];
            t[0] = Stx;
            t[1] = Length - 2;
            t[2] = slave;
            t[3] = ak;
            t[4] = (byte)(pnu >> 8);
            t[5] = (byte)pnu;
            t[6] = index;
            t[7] = (byte)(pwe >> 24);
            t[8] = (byte)(pwe >> 16);
            t[9] = (byte)(pwe >> 8);
            t[10] = (byte)pwe;
            t[11] = (byte)(pcd1 >> 8);
            t[12] = (byte)pcd1;
            t[13] = (byte)(pcd2 >> 8);
            t[14] = (byte)pcd2;
            t[15] = Bcc(t);

            var reply = new byte[Length];
            lock (_port)
            {
                _port.DiscardInBuffer();
                _port.Write(t, 0, Length);
                var deadline = DateTime.UtcNow + TimeOut;
                int got = 0;
                while (got < Length)
                {
                    int available = _port.BytesToRead;
                    if (available > 0)
                    {
                        got += _port.Read(reply, got, Math.Min(available, Length - got));
                        // Skip noise before the start byte.
                        if (reply[0] != Stx)
                        {
                            int skip = Array.IndexOf(reply, Stx, 0, got);
                            if (skip < 0) skip = got;
                            Array.Copy(reply, skip, reply, 0, got - skip);
                            got -= skip;
                        }
                        continue;
                    }
                    if (DateTime.UtcNow >= deadline)
                        throw new TimeoutException($"Прибор {slave} не отвечает");
                    Thread.Sleep(1);
                }
            }
            if (reply[1] != Length - 2 || reply[15] != Bcc(reply))
                throw new IOException("Ошибка контрольной суммы ответа");
            if (reply[2] != slave)
                throw new IOException("Ответ не от этого прибора");
            if (reply[3] == 7)
                throw new InvalidOperationException($"Параметр {pnu} не выполнен, ошибка {Word(reply, 9)}");
            return reply;
        }

        private static byte Bcc(byte[] t)
        {
            byte bcc = 0;
            for (int i = 0; i < Length - 1; i++)
                bcc ^= t[i];
            return bcc;
        }
    }
}
