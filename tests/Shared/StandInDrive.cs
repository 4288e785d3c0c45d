// Test support (ours, not the project's): runs the stand-in drive (stubs/Drive/drive.sh) on a fresh
// socat pseudo-terminal pair in a temp folder for the life of the object. Tests open PortName as the
// serial port and may read or preset the stand-in's registers directly (Get/Set/Get32/Set32).
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace TestSupport
{
    public sealed class StandInDrive : IDisposable
    {
        private readonly string _script;
        private readonly string _dir;
        private readonly object _gate = new object();

        /// <summary>Starts the stand-in answering as the given slave address.</summary>
        public StandInDrive(int address = 1)
        {
            _script = Path.Combine(FindRoot(), "stubs", "Drive", "drive.sh");
            _dir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            PortName = Path.Combine(_dir, "port");
            Script("start", address.ToString());
            WaitFor(() => File.Exists(PortName), "the port link");
        }

        /// <summary>The program's end of the line, to be opened as a SerialPort name.</summary>
        public string PortName { get; }

        /// <summary>16-bit register (Modbus address; FC parameter p is register p*10-1) of array item index.</summary>
        public ushort Get(int register, int index = 0) => ushort.Parse(Command($"get {register} {index}"));

        /// <summary>32-bit value in registers register (high word) and register+1.</summary>
        public uint Get32(int register, int index = 0) => uint.Parse(Command($"get32 {register} {index}"));

        public void Set(int register, ushort value, int index = 0) => Command($"set {register} {value} {index}");

        public void Set32(int register, uint value, int index = 0) => Command($"set32 {register} {value} {index}");

        public void Dispose()
        {
            Script("stop");
            try
            {
                foreach (var file in Directory.GetFiles(_dir))
                    File.Delete(file);
                Directory.Delete(_dir);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>One line to the stand-in through its command file; its one-line answer.</summary>
        private string Command(string line)
        {
            lock (_gate)
            {
                var command = Path.Combine(_dir, "command");
                var reply = Path.Combine(_dir, "reply");
                File.Delete(reply);
                File.WriteAllText(command + ".tmp", line + "\n");
                File.Move(command + ".tmp", command);
                WaitFor(() => File.Exists(reply) && !File.Exists(command), "the stand-in's answer");
                var answer = File.ReadAllText(reply).Trim();
                File.Delete(reply);
                if (answer.StartsWith("error"))
                    throw new InvalidOperationException(line + ": " + answer);
                return answer;
            }
        }

        private void Script(string verb, string address = "")
        {
            var info = new ProcessStartInfo("/bin/sh", $"\"{_script}\" {verb} \"{_dir}\" {address}")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException($"drive.sh {verb} failed: {error}");
            }
        }

        private static void WaitFor(Func<bool> done, string what)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("No " + what);
                Thread.Sleep(5);
            }
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "stubs", "Drive", "drive.sh")))
                dir = dir.Parent;
            return dir?.FullName ?? throw new DirectoryNotFoundException("stubs/Drive/drive.sh not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
