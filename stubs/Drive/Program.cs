// Stand-in drive (a plain stand-in for the device, not its firmware): answers Modbus RTU (functions
// 03, 05, 06, 16; exception reply 01 for any other function; frames with a bad CRC are ignored) and FC
// protocol telegrams (layout in stubs/FCprotocol/FCdriver.cs) for its slave address on a serial port,
// from registers held in memory (Store): what is written is read back, nothing is preset.
// - FC parameter p is Modbus register p*10-1, array item IND of the telegram.
// - Function 05 (the programs' EEPROM write enable) is answered; every write is kept anyway, so no
//   coil is stored.
// - A value written over Modbus to register 8 selects the array item for the next read or write of
//   other registers; after that access the item is 0 again.
// - An FC command telegram puts the control word in register 49999 and the reference in 50009; FC
//   replies carry register 50199 (status word) and 50209 (main actual value).
// Usage: Drive.exe <port> [address=1] [dir]. With dir it writes dir/ready once the port is open, runs
// the text commands found in dir/command (one per line: get R [I], get32 R [I], set R V [I],
// set32 R V [I]) answering in dir/reply, and ends when dir is removed.
// It reads by polling (Mono never raises SerialPort.DataReceived).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using OsmModbusController;

namespace Drive
{
    internal class Program
    {
        private const int IndexRegister = 8;
        private const long ControlWord = 49999, Reference = 50009, StatusWord = 50199, ActualValue = 50209;
        private const int FcLength = 16;

        private readonly SerialPort _port;
        private readonly byte _address;
        private readonly Store _store = new Store();
        private int _index;

        private Program(SerialPort port, byte address)
        {
            _port = port;
            _address = address;
        }

        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Drive.exe <port> [address=1] [dir]");
                return 2;
            }
            var address = args.Length > 1 ? byte.Parse(args[1]) : (byte)1;
            var dir = args.Length > 2 ? args[2] : null;
            var port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One);
            port.Open();
            if (dir != null)
                File.WriteAllText(Path.Combine(dir, "ready"), "");
            Console.WriteLine($"drive {address} on {args[0]}");
            new Program(port, address).Run(dir);
            return 0;
        }

        private void Run(string dir)
        {
            var buffer = new List<byte>();
            var chunk = new byte[512];
            var lastByte = DateTime.UtcNow;
            var nextCheck = DateTime.UtcNow;
            while (true)
            {
                int n = _port.BytesToRead;
                if (n > 0)
                {
                    n = _port.Read(chunk, 0, Math.Min(n, chunk.Length));
                    buffer.AddRange(chunk.Take(n));
                    lastByte = DateTime.UtcNow;
                }
                while (Take(buffer)) { }
                // Silence after bytes that make no frame of known length: a frame of another function, or noise.
                if (buffer.Count > 0 && DateTime.UtcNow - lastByte > TimeSpan.FromMilliseconds(20))
                {
                    Unsupported(buffer.ToArray());
                    buffer.Clear();
                }
                if (dir != null && DateTime.UtcNow >= nextCheck)
                {
                    if (!Directory.Exists(dir))
                        return;
                    Commands(dir);
                    nextCheck = DateTime.UtcNow.AddMilliseconds(10);
                }
                if (n == 0)
                    Thread.Sleep(1);
            }
        }

        /// <summary>Handles one complete frame at the start of the buffer; false when more bytes are needed.</summary>
        private bool Take(List<byte> buffer)
        {
            if (buffer.Count < 2)
                return false;
            if (buffer[0] == 0x02 && buffer[1] == FcLength - 2)
            {
                if (buffer.Count < FcLength)
                    return false;
                var telegram = buffer.GetRange(0, FcLength).ToArray();
                if (telegram[FcLength - 1] == Bcc(telegram))
                {
                    buffer.RemoveRange(0, FcLength);
                    Fc(telegram);
                    return true;
                }
            }
            int length;
            switch (buffer[1])
            {
                case 3:
                case 5:
                case 6:
                    length = 8;
                    break;
                case 16:
                    if (buffer.Count < 7)
                        return false;
                    length = 9 + buffer[6];
                    break;
                default:
                    return false;
            }
            if (buffer.Count < length)
                return false;
            var frame = buffer.GetRange(0, length).ToArray();
            if (!Rtu.CrcOk(frame, length))
            {
                buffer.Clear();
                return false;
            }
            buffer.RemoveRange(0, length);
            if (frame[0] == _address)
                Modbus(frame);
            return true;
        }

        private void Unsupported(byte[] frame)
        {
            if (frame.Length >= 4 && frame[0] == _address && Rtu.CrcOk(frame, frame.Length))
                ExceptionReply(frame[1], 1);
        }

        private void Modbus(byte[] f)
        {
            int function = f[1];
            int register = f[2] << 8 | f[3];
            int value = f[4] << 8 | f[5];
            if (function == 5)
            {
                if (value != 0xFF00 && value != 0)
                    ExceptionReply(function, 3);
                else
                    Send(Rtu.Frame(f.Take(6).ToArray()));
                return;
            }

            int index = _index;
            _index = 0;
            switch (function)
            {
                case 3:
                    if (value < 1 || value > 125)
                        ExceptionReply(function, 3);
                    else if (register + value > 0x10000)
                        ExceptionReply(function, 2);
                    else
                    {
                        var reply = new List<byte> { _address, 3, (byte)(value * 2) };
                        for (int r = register; r < register + value; r++)
                        {
                            var word = _store.Get(r, r == IndexRegister ? 0 : index);
                            reply.Add((byte)(word >> 8));
                            reply.Add((byte)word);
                        }
                        Send(Rtu.Frame(reply.ToArray()));
                    }
                    break;
                case 6:
                    Write(register, index, (ushort)value);
                    Send(Rtu.Frame(f.Take(6).ToArray()));
                    break;
                case 16:
                    if (value < 1 || value > 123 || f[6] != value * 2)
                        ExceptionReply(function, 3);
                    else if (register + value > 0x10000)
                        ExceptionReply(function, 2);
                    else
                    {
                        if (value == 2 && register != IndexRegister && register + 1 != IndexRegister)
                            _store.Set32(register, index, (uint)(f[7] << 24 | f[8] << 16 | f[9] << 8 | f[10]));
                        else
                            for (int i = 0; i < value; i++)
                                Write(register + i, index, (ushort)(f[7 + 2 * i] << 8 | f[8 + 2 * i]));
                        Send(Rtu.Frame(f.Take(6).ToArray()));
                    }
                    break;
                default:
                    ExceptionReply(function, 1);
                    break;
            }
        }

        private void Write(int register, int index, ushort value)
        {
            if (register == IndexRegister)
            {
                _store.Set(register, 0, value);
                _index = value;
            }
            else
                _store.Set(register, index, value);
        }

        private void ExceptionReply(int function, byte code)
        {
            Send(Rtu.Frame(_address, (byte)(function | 0x80), code));
        }

        private void Fc(byte[] t)
        {
            if (t[2] != _address)
                return;
            int task = t[3];
            int pnu = t[4] << 8 | t[5];
            int index = t[6];
            uint pwe = (uint)(t[7] << 24 | t[8] << 16 | t[9] << 8 | t[10]);
            long register = pnu * 10L - 1;
            byte answer;
            uint value = 0;
            if (task != 0 && pnu == 0)
                answer = 7;
            else
                switch (task)
                {
                    case 0:
                        _store.Set(ControlWord, 0, (ushort)(t[11] << 8 | t[12]));
                        _store.Set(Reference, 0, (ushort)(t[13] << 8 | t[14]));
                        answer = 0;
                        break;
                    case 1:
                        answer = _store.IsWide(register, index) ? (byte)2 : (byte)1;
                        value = answer == 2 ? _store.Get32(register, index) : _store.Get(register, index);
                        break;
                    case 2:
                        _store.Set(register, index, (ushort)pwe);
                        answer = 1;
                        value = (ushort)pwe;
                        break;
                    case 3:
                        _store.Set32(register, index, pwe);
                        answer = 2;
                        value = pwe;
                        break;
                    case 4:
                        answer = 4;
                        value = _store.Get32(register, index);
                        break;
                    default:
                        answer = 7;
                        value = 1;
                        break;
                }
            var status = _store.Get(StatusWord, 0);
            var actual = _store.Get(ActualValue, 0);
            var reply = new byte[]
            {
                0x02, FcLength - 2, _address, answer, t[4], t[5], t[6],
                (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value,
                (byte)(status >> 8), (byte)status, (byte)(actual >> 8), (byte)actual, 0
            };
            reply[FcLength - 1] = Bcc(reply);
            Send(reply);
        }

        private static byte Bcc(byte[] t)
        {
            byte bcc = 0;
            for (int i = 0; i < FcLength - 1; i++)
                bcc ^= t[i];
            return bcc;
        }

        private void Send(byte[] frame)
        {
            _port.Write(frame, 0, frame.Length);
        }

        /// <summary>Runs dir/command (written whole by the test fixture) and answers in dir/reply.</summary>
        private void Commands(string dir)
        {
            var command = Path.Combine(dir, "command");
            if (!File.Exists(command))
                return;
            var answers = new List<string>();
            foreach (var line in File.ReadAllLines(command))
            {
                var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0)
                    continue;
                try
                {
                    long register = long.Parse(w[1]);
                    switch (w[0])
                    {
                        case "get":
                            answers.Add(_store.Get(register, w.Length > 2 ? int.Parse(w[2]) : 0).ToString());
                            break;
                        case "get32":
                            answers.Add(_store.Get32(register, w.Length > 2 ? int.Parse(w[2]) : 0).ToString());
                            break;
                        case "set":
                            _store.Set(register, w.Length > 3 ? int.Parse(w[3]) : 0, ushort.Parse(w[2]));
                            answers.Add("ok");
                            break;
                        case "set32":
                            _store.Set32(register, w.Length > 3 ? int.Parse(w[3]) : 0, uint.Parse(w[2]));
                            answers.Add("ok");
                            break;
                        default:
                            answers.Add("error unknown command " + w[0]);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    answers.Add("error " + ex.Message);
                }
            }
            var reply = Path.Combine(dir, "reply");
            File.WriteAllLines(reply + ".tmp", answers);
            File.Delete(reply);
            File.Move(reply + ".tmp", reply);
            File.Delete(command);
        }
    }
}
