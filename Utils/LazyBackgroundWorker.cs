using System;
using System.Threading;

namespace Utils
{
    /// <summary>
    /// Runs an action on a background thread. Calls that come while a run is pending or going on
    /// start no second run beside it: the action runs at most once more, after the current run.
    /// </summary>
    public class LazyBackgroundWorker
    {
        private readonly Action _action;
        private readonly object _lock = new object();
        private bool _isRunning;
        private bool _runAgain;

        public LazyBackgroundWorker(Action action)
        {
            this._action = action;
        }

        public void Run()
        {
            lock (this._lock)
            {
                if (this._isRunning)
                {
                    this._runAgain = true;
                    return;
                }
                this._isRunning = true;
            }
            ThreadPool.QueueUserWorkItem(state => this.Work());
        }

        private void Work()
        {
            while (true)
            {
                try
                {
                    this._action();
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex);
                }
                lock (this._lock)
                {
                    if (!this._runAgain)
                    {
                        this._isRunning = false;
                        return;
                    }
                    this._runAgain = false;
                }
            }
        }
    }
}
