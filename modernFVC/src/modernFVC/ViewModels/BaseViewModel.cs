/*
 * Common base for the application's view models, providing property change notification and a
 * Visible flag that starts and stops a background polling loop. While visible, the loop calls
 * UpdateTick on a thread-pool thread. It waits UpdateTime after a successful tick and
 * RetryAfterFailure after a failed one, and hiding the view model cancels the loop. Static helpers
 * translate between raw parameter values and display text using the value children of a
 * parameter's XML element. UiThread wraps a WPF Dispatcher so work can be sent to the UI thread.
 */
using Configurator;
using Configurator.Helpers;
using modernFVC.Common;
using modernFVC.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// Thin wrapper over a Dispatcher. Both methods treat a null action as a no-op instead of
    /// passing it on.
    /// </summary>
    public class UiThread
    {
        public Dispatcher Dispatcher { get; private set; }
        public UiThread(Dispatcher Dispatcher)
        {
            this.Dispatcher = Dispatcher;
        }
        /// <summary>
        /// Awaiting the DispatcherOperation completes after the action has run on the dispatcher
        /// thread, without blocking the caller.
        /// </summary>
        public async Task BeginInvoke(Action action = null)
        {
            if (action == null)
            {
                return;
            }
            else
            {
                await Dispatcher.BeginInvoke(action);
            }
        }
        /// <summary>
        /// Blocks the calling thread until the action has run on the dispatcher thread.
        /// </summary>
        public void Invoke(Action action = null)
        {
            if (action == null)
            {
                return;
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }
    }
    public class BaseViewModel : INotifyPropertyChanged, IViewModel
    {
        #region Title

        private string title;
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;

                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        #endregion

        #region Visible 

        private bool _visible;
        public bool Visible
        {

            get
            {
                return _visible;
            }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                OnPropertyChanged(nameof(Visible));
                // This runs only on a real change because of the guard above, so setting Visible
                // to true twice does not start a second loop.
                VisibleChanged(_visible);
            }
        }
        #endregion
        public virtual void Init()
        {

        }
        protected UiThread uiThread = null;
        /// <summary>
        /// Polling interval after a successful tick. VisibleChanged reads it when the view model
        /// becomes visible, so a subclass must change it before that point.
        /// </summary>
        protected System.TimeSpan UpdateTime = TimeSpan.FromMilliseconds(500);
        protected static readonly TimeSpan RetryAfterFailure = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Recreated on every UpdaterStart. The stop methods cancel whichever source was created
        /// last.
        /// </summary>
        protected CancellationTokenSource updaterTokenSource;
        /// <summary>
        /// Holds only the current iteration's task, not the loop itself, so stopping waits on at
        /// most one tick.
        /// </summary>
        private Task updaterTask;
        protected DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Background);

        public BaseViewModel(UiThread uiThread = null)
        {
            this.uiThread = uiThread;
        }

        public virtual void Timer_Tick(object sender, EventArgs e)
        { }

        protected void UpdaterStart(TimeSpan timeout)
        {
            updaterTokenSource = new CancellationTokenSource();
            var token = updaterTokenSource.Token;
            // StartNew with an async lambda returns at the first await. The loop continues on
            // thread-pool threads, and the task StartNew returns is not kept.
            Task.Factory.StartNew(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    bool success = false;
                    // Each tick is wrapped in a Task and run synchronously on the current thread
                    // so the stop methods can wait on it. An exception from UpdateTick is stored
                    // in that task rather than thrown here, so success stays false. InBackground
                    // is reset in finally even when the tick fails.
                    updaterTask = new Task(() =>
                    {
                        DataFeeder.InBackground = true;
                        try
                        {
                            success = UpdateTick(token);
                        }
                        finally
                        {
                            DataFeeder.InBackground = false;
                        }
                    });
                    updaterTask.RunSynchronously();
                    // Cancelling the token makes Task.Delay throw, which ends the loop without
                    // another tick.
                    await Task.Delay(
                        success ? timeout : RetryAfterFailure,
                        token);
                }
            }, token);
        }

        /// <summary>
        /// Cancels the loop and returns the current tick's task so the caller can await it without
        /// blocking. The returned task is null if no tick has started yet.
        /// </summary>
        protected Task UpdaterStopAsync()
        {
            try
            {
                updaterTokenSource?.Cancel();
                return updaterTask;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
                MessageWindow.Show(ex.Message);
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Blocking counterpart of UpdaterStopAsync: cancels, then waits up to ten seconds for the
        /// running tick. Any exception is swallowed, including one stored in a faulted tick task.
        /// </summary>
        protected void UpdaterStop()
        {
            try
            {
                updaterTokenSource?.Cancel();
                updaterTask?.Wait(10000);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Override to perform one poll. Return true to wait the normal interval or false to wait
        /// RetryAfterFailure.
        /// </summary>
        protected virtual bool UpdateTick(CancellationToken token)
        {
            return false;
        }
        protected virtual void VisibleChanged(bool visible)
        {
            if (visible)
                UpdaterStart(UpdateTime);
            else
                UpdaterStop();
        }

        private SetupN setupNumber = SetupN.Setup1;
        public SetupN SetupNumber
        {
            get { return setupNumber; }
            set
            {
                if (setupNumber == value) return;
                setupNumber = value;
                OnPropertyChanged(nameof(SetupNumber));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void read_Click(object sender, EventArgs e)
        { }

        protected virtual void write_Click(object sender, EventArgs e)
        { }

        /// <summary>
        /// Compares two attributes of a parameter as numbers. Each is stripped to digits, dots,
        /// commas and minus signs, then commas become dots. The pair counts as different only if
        /// both parse and differ by more than 0.0001. Example: "50,0 Hz" and "50" give 50.0 and 50,
        /// so the result is false. If either side fails to parse, including an empty attribute, the
        /// result is false.
        /// </summary>
        public static bool AreDifferent(XmlElement element, string param1, string param2)
        {
            var x = Configurator.DataFeeder.GetItemAttribute(element, param1);
            var y = Configurator.DataFeeder.GetItemAttribute(element, param2);

            // A second value containing 0x is normalized first. The helper is told whether the
            // element's valuetype is dec.
            if (y.Contains("0x"))
            {
                y = SegmentedParamHelper.NormalizeSegmentedDefault(y, element != null && element.GetAttribute("valuetype") == "dec");
            }

            string xNumber = Regex.Replace(x, @"[^\d.,-]", string.Empty);
            string yNumber = Regex.Replace(y, @"[^\d.,-]", string.Empty);

            if (double.TryParse(xNumber.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var a) &&
                double.TryParse(yNumber.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var b))
            {
                return Math.Abs(a - b) > 0.0001;
            }

            return false;
        }

        public static string _ConvertToWorld(XmlElement item, string value)
        {
            // Branches are tried in order: error-code items whose value is an integer, then the
            // three segmented kinds, then a lookup in the value list. Only the segmented kinds map
            // an empty value to an empty string.
            if (item.GetAttribute("errorcodes") == "vfd1" && int.TryParse(value, out int errorCode))
            {
                var error = Views.VFD1.Errors.GetErrorInfo(errorCode);
                return FaultCodeText.Format(value, error.Description);
            }
            else if (SegmentedParamHelper.CheckSegmentedParameter(item))
            {
                if (value == "")
                    return "";
                else
                {
                    if (item.GetAttribute("valuetype") == "dec")
                        return SegmentedParamHelper.FormatDecToDigits(value, item.ChildNodes.Count);
                    else
                        return SegmentedParamHelper.ConvertDecToHexString(value);
                }
            }
            else if (SegmentedParamHelper.CheckTwoSegmentsParameter(item))
            {
                if (value == "")
                    return "";
                else
                {
                    // Drops the 0x prefix and inserts a dot after the first two characters. Insert
                    // throws if fewer than two characters remain.
                    return SegmentedParamHelper.ConvertDecToHexString(value).Replace("0x", "").Insert(2, ".");
                }
            }
            else if (SegmentedParamHelper.CheckTwoSegmentsHexParamParameter(item))
            {
                if (value == "")
                    return "";
                else
                {
                    return SegmentedParamHelper.ConvertDecToHexString(value);
                }
            }
            else
            {
                // A raw entry matched case-insensitively is shown as "[raw]-text", for example raw
                // 1 with text Stop gives "[1]-Stop". An unmatched value is returned unchanged.
                var values = item.SelectNodes("value");
                for (int i = 0; i < values.Count; i++)
                {
                    var r = ((XmlElement)values[i]).GetAttribute("raw");
                    if (string.Compare(value, r, true) == 0)
                    {
                        return "[" + r + "]-" + ((XmlElement)values[i]).GetAttribute("value");
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Same lookup as the last branch of _ConvertToWorld, but it returns only the matching
        /// entry's text.
        /// </summary>
        public static string ConvertToWorld(XmlElement item, string value)
        {
            var values = item.SelectNodes("value");
            for (int i = 0; i < values.Count; i++)
            {
                var r = ((XmlElement)values[i]).GetAttribute("raw");
                if (string.Compare(value, r, true) == 0)
                {
                    return ((XmlElement)values[i]).GetAttribute("value");
                }
            }
            return value;
        }
        /// <summary>
        /// Returns the zero-based position of the matching entry. No match also returns 0, which is
        /// indistinguishable from a match on the first entry.
        /// </summary>
        public static int GetRealNumber(XmlElement item, string value)
        {
            var values = item.SelectNodes("value");
            for (int i = 0; i < values.Count; i++)
            {
                var r = ((XmlElement)values[i]).GetAttribute("raw");
                if (string.Compare(value, r, true) == 0)
                {
                    return (i);
                }
            }
            return (0);
        }
        /// <summary>
        /// Inverse of ConvertToWorld: it matches the display text and returns the raw value, or
        /// returns the input when no text matches.
        /// </summary>
        public static string ConvertToReal(XmlElement item, string value)
        {
            var values = item.SelectNodes("value");
            for (int i = 0; i < values.Count; i++)
            {
                var r = ((XmlElement)values[i]).GetAttribute("value");
                if (string.Compare(value, r, true) == 0)
                {
                    return ((XmlElement)values[i]).GetAttribute("raw");
                }
            }
            return value;
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public static string[] GetItemValues(XmlElement item)
        {
            var values = item.SelectNodes("value");
            var rst = new List<string>();
            for (int i = 0; i < values.Count; i++)
            {
                var v = ((XmlElement)values[i]).GetAttribute("value");
                rst.Add(v);
            }
            return rst.ToArray();
        }

        /// <summary>
        /// Builds "[raw]-text" labels for every entry in document order, the same form
        /// _ConvertToWorld produces.
        /// </summary>
        public static string[] GetItemValuesToWorld(XmlElement item)
        {
            var values = item.SelectNodes("value");
            var rst = new List<string>();
            for (int i = 0; i < values.Count; i++)
            {
                var r = ((XmlElement)values[i]).GetAttribute("raw");
                var v = ((XmlElement)values[i]).GetAttribute("value");
                rst.Add("[" + r + "]-" + v);
            }
            return rst.ToArray();
        }

        /// <summary>
        /// int.Parse throws on an empty or non-integer raw attribute, so every value entry of the
        /// item must carry a numeric raw.
        /// </summary>
        public static ItemValue[] GetItemValues1(XmlElement item)
        {
            var values = item.SelectNodes("value");
            var rst = new List<ItemValue>();
            for (int i = 0; i < values.Count; i++)
            {
                var r = ((XmlElement)values[i]).GetAttribute("raw");
                var v = ((XmlElement)values[i]).GetAttribute("value");
                rst.Add(new ItemValue() { Value = int.Parse(r), Text = v });
            }
            return rst.ToArray();
        }
        public virtual void Read()
        {

        }

        public virtual void Write()
        {

        }
    }
}
