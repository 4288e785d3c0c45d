// Stand-in for the Wi-Fi panel link library (FvcLcpLib): the link to a drive over its Wi-Fi
// panel. The link is up while the computer has joined an access point (the SimpleWifi stand-in
// notes the one it joined, for the process, as AppDomain data "SimpleWifi.Joined"); the drive
// behind it is stopped (EO) and holds its two parameter sets in memory for the process, at first
// copies of the first template given. A read copies them into Setup1 and Setup2; a write keeps
// the sets it is given.
using System;
using System.Collections.Generic;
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
        /// <summary>The two parameter sets of each drive, by the name of its access point.</summary>
        private static readonly Dictionary<string, XDocument[]> drives = new Dictionary<string, XDocument[]>();
        private readonly XDocument template;
        private readonly Action<string> log;
        private bool closed;

        /// <summary>The stand-in drive is of the first kind (300); the second template is not used.</summary>
        public FVC(XDocument template300, XDocument template304, Action<string> log)
        {
            template = template300;
            this.log = log;
        }

        public XDocument Setup1 { get; set; }
        public XDocument Setup2 { get; set; }
        public bool isConnect => !closed && AppDomain.CurrentDomain.GetData("SimpleWifi.Joined") != null;
        public State state => isConnect ? State.EO : State.Unknown;

        public Task ReadParams(CancellationToken token, IProgress<int> progress)
        {
            return Task.Run(() =>
            {
                var read = Transfer(Drive(), token, progress);
                Setup1 = read[0];
                Setup2 = read[1];
            }, token);
        }

        public Task WriteParams(CancellationToken token, IProgress<int> progress, XDocument setup1, XDocument setup2)
        {
            return Task.Run(() => Transfer(new[] { setup1, setup2 }, token, progress).CopyTo(Drive(), 0), token);
        }

        public Task Disconnect()
        {
            closed = true;
            return Task.FromResult(0);
        }

        /// <summary>The sets of the drive behind the joined access point; without a link it throws.</summary>
        private XDocument[] Drive()
        {
            var accessPoint = closed ? null : (string)AppDomain.CurrentDomain.GetData("SimpleWifi.Joined");
            if (accessPoint == null)
            {
                const string text = "Нет связи с прибором по Wi-Fi";
                log?.Invoke(text);
                throw new InvalidOperationException(text);
            }
            if (!drives.TryGetValue(accessPoint, out var sets))
                drives[accessPoint] = sets = new[] { new XDocument(template), new XDocument(template) };
            return sets;
        }

        /// <summary>Copies both sets, one after the other, reporting 50 and 100 per cent.</summary>
        private static XDocument[] Transfer(XDocument[] sets, CancellationToken token, IProgress<int> progress)
        {
            var copies = new XDocument[sets.Length];
            for (var i = 0; i < sets.Length; i++)
            {
                token.ThrowIfCancellationRequested();
                copies[i] = new XDocument(sets[i]);
                progress?.Report((i + 1) * 100 / sets.Length);
            }
            return copies;
        }
    }
}
