using System;
using System.Windows;
using System.Windows.Threading;

namespace Utils
{
    /// <summary>
    /// Runs actions on the UI thread, the thread of the application's dispatcher.
    /// </summary>
    public static class UIAction
    {
        /// <summary>
        /// Runs the action at once when called on the UI thread, and otherwise waits while the UI
        /// thread runs it.
        /// </summary>
        public static void Run(Action action)
        {
            Dispatcher dispatcher = GetDispatcher();
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Runs the action once on the UI thread after the delay, and returns at once.
        /// </summary>
        public static void DelayRun(Action action, int milliseconds)
        {
            DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Normal, GetDispatcher());
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                action();
            };
            timer.Start();
        }

        /// <summary>
        /// The application's dispatcher; without an application, the calling thread's.
        /// </summary>
        private static Dispatcher GetDispatcher()
        {
            return Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
        }
    }
}
