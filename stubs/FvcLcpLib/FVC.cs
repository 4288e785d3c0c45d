// Stand-in for the Wi-Fi panel link library (FvcLcpLib): the link to a drive over its Wi-Fi
// panel. There is no Wi-Fi here, so the link is never connected: reads and writes are refused,
// and the two parameter sets stay as the caller put them in Setup1 and Setup2.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace FvcLcpLib
{
    /// <summary>Drive state reported over the link; EO means stopped, so writing is allowed.</summary>
    public enum State
    {
        Unknown,
        EO
    }

    public interface IFVC
    {
        XDocument Setup1 { get; set; }
        XDocument Setup2 { get; set; }
        bool isConnect { get; }
        State state { get; }
        Task ReadParams(CancellationToken token, IProgress<int> progress);
        Task WriteParams(CancellationToken token, IProgress<int> progress, XDocument setup1, XDocument setup2);
        Task Disconnect();
    }
}

namespace FvcLcpLib.Service
{
    public class FVC : IFVC
    {
        private readonly Action<string> log;

        /// <summary>The two templates are not needed while the link is never connected.</summary>
        public FVC(XDocument template300, XDocument template304, Action<string> log)
        {
            this.log = log;
        }

        public XDocument Setup1 { get; set; }
        public XDocument Setup2 { get; set; }
        public bool isConnect { get; private set; }
        public State state { get; private set; } = State.Unknown;

        public Task ReadParams(CancellationToken token, IProgress<int> progress)
        {
            return Refuse();
        }

        public Task WriteParams(CancellationToken token, IProgress<int> progress, XDocument setup1, XDocument setup2)
        {
            return Refuse();
        }

        public Task Disconnect()
        {
            isConnect = false;
            state = State.Unknown;
            return Task.FromResult(0);
        }

        private Task Refuse()
        {
            const string text = "Нет связи с прибором по Wi-Fi";
            log?.Invoke(text);
            var failed = new TaskCompletionSource<int>();
            failed.SetException(new InvalidOperationException(text));
            return failed.Task;
        }
    }
}
