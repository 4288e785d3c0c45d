/*
 * Wraps a WPF Dispatcher so callers can run actions on its thread. BeginInvoke queues the work and
 * lets the caller await it, while Invoke blocks until it is done. A null action does nothing in
 * either method.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace modernFVC.ViewModels
{
    public class UiThread
    {
        public Dispatcher Dispatcher { get; private set; }
        public UiThread(Dispatcher Dispatcher)
        {
            this.Dispatcher = Dispatcher;
        }
        public async Task BeginInvoke(Action action = null)
        {
            if (action == null)
            {
                return;
            }

            // Awaiting the DispatcherOperation completes once the action has run on the dispatcher
            // thread.
            await Dispatcher.BeginInvoke(action);
        }
        public void Invoke(Action action = null)
        {
            if (action == null)
            {
                return;
            }

            // Blocks the calling thread until the action has finished on the dispatcher thread.
            Dispatcher.Invoke(action);
        }
    }
}
