/*
 * Repeats an async update function on a background loop, with a fixed pause between runs, and
 * reports loop state through INotifyPropertyChanged. Start makes a fresh cancellation source when
 * needed and launches the loop. Stop cancels that source and waits up to one second for the loop
 * to end. Update stops the loop, runs the function once right away, then restarts the loop one
 * interval later.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using modernFVC.Annotations;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using MessageBox = System.Windows.MessageBox;

namespace modernFVC.Common
{
    public class Updater : INotifyPropertyChanged
    {
        public Task loopTask
        {
            get => _loopTask;
            set
            {
                if (Equals(_loopTask, value))
                {
                    return;
                }

                _loopTask = value;
                OnPropertyChanged("loopTask");
            }
        }

        private Task _loopTask;

        private Func<Task> updateFunc;
        private Task RunnedTask;
        private int interval;
        private bool _isUpdating;
        private CancellationTokenSource tokenSource;


        public bool IsUpdating
        {
            get => _isUpdating;
            set
            {
                if (_isUpdating == value)
                {
                    return;
                }

                _isUpdating = value;
                OnPropertyChanged("IsUpdating");
            }
        }


        public void Start()
        {
            // A cancelled source cannot be reset, so a new one is made after Stop. An uncancelled
            // source is reused, so a second Start without Stop launches another loop on the same
            // token.
            if (tokenSource == null || tokenSource.IsCancellationRequested)
            {
                tokenSource = new CancellationTokenSource();
            }


            var token = tokenSource.Token;
            loopTask = Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    IsUpdating = true;
                    RunnedTask = updateFunc();
                    // Each run is waited on synchronously, so runs never overlap within one loop
                    // and IsUpdating is true exactly while a run is in progress.
                    RunnedTask.Wait();
                    IsUpdating = false;
                    // Cancelling during the pause makes Task.Delay throw, so the loop ends at once
                    // instead of waiting out the interval.
                    await Task.Delay(interval, token);
                }
            }, tokenSource.Token);
        }

        public async Task Stop()
        {
           await Task.Run(() =>
            {
                tokenSource?.Cancel();


                try
                {
                    // Cancellation surfaces as an exception from Wait and is caught here. After
                    // the one-second limit, a run may still be finishing.
                    loopTask?.Wait(1000);
                }
                catch (Exception e)
                {
                }
            });
        }

        public Updater(Func<Task> updateFunc, int interval)
        {
            // The interval is in milliseconds, as passed to Task.Delay.
            this.interval = interval;
            this.updateFunc = updateFunc;
        }

        public async Task Update()
        {
            await Stop();
            await updateFunc();
            // The restart is not awaited, so Update returns right after the immediate run. With an
            // interval of 500, the loop resumes about 500 ms later.
            _ = Task.Run(async () =>
            {
                await Task.Delay(interval);
                Start();
            });
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
