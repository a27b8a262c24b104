/*
 * Checks that LazyBackgroundWorker, given several Run calls while its action is still running,
 * runs the action just once more afterwards, and that a call made when it is idle starts a fresh
 * run.
 */
using System.Threading;
using Utils;
using Xunit;

namespace Tests
{
    public class UtilsTests
    {
        [Fact]
        public void LazyBackgroundWorkerRunsOnceMoreForCallsDuringARun()
        {
            int runs = 0;
            ManualResetEvent started = new ManualResetEvent(false);
            ManualResetEvent release = new ManualResetEvent(false);
            ManualResetEvent secondDone = new ManualResetEvent(false);
            LazyBackgroundWorker worker = new LazyBackgroundWorker(() =>
            {
                // The first run blocks on release so the three later calls arrive mid-run; any
                // later run only signals.
                if (Interlocked.Increment(ref runs) == 1)
                {
                    started.Set();
                    release.WaitOne();
                }
                else
                {
                    secondDone.Set();
                }
            });

            worker.Run();
            Assert.True(started.WaitOne(5000));
            worker.Run();
            worker.Run();
            worker.Run();
            release.Set();

            Assert.True(secondDone.WaitOne(5000));
            // The pause gives any extra queued run time to happen before the count is checked.
            Thread.Sleep(200);
            Assert.Equal(2, runs);
            // Once idle, a call starts a run of its own.
            worker.Run();
            SpinWait.SpinUntil(() => runs == 3, 5000);
            Assert.Equal(3, runs);
        }
    }
}
