/*
 * Exercises ThreadWorker through a subclass that counts its start, run and stop hooks and sets the
 * inherited stop flag on a chosen run. The tests start run-once and looping workers, and check
 * that stopWorker cuts a long sleep short.
 */
using System;
using System.Diagnostics;
using System.Threading;
using SoldeRa.Utilities;
using Xunit;

namespace SoldeRa.Tests
{
    /// <summary>
    /// The worker thread that clicks, timers, the keep-alive monitor and the link rest on.
    /// </summary>
    public class WorkerTests
    {
        /// <summary>
        /// isleep is the pause between runs. A stop_after of 0 never matches, since runs is already
        /// 1 after the first run.
        /// </summary>
        private class CountingWorker : ThreadWorker
        {
            public int runs;
            public int started;
            public int stopped;
            public int stop_after;
            /// <summary>
            /// The stop hook signals ended, so tests can wait for the thread to finish.
            /// </summary>
            public ManualResetEvent ended = new ManualResetEvent(false);

            public CountingWorker(bool run_once, int isleep, int stop_after) : base(run_once)
            {
                this.isleep = isleep;
                this.stop_after = stop_after;
            }

            public override void threadStarted() { started++; }

            public override void threadStopped()
            {
                stopped++;
                ended.Set();
            }

            public override void run()
            {
                runs++;
                if (runs == stop_after)
                {
                    stop = true;
                }
            }
        }

        [Fact]
        public void RunOnceRunsOneTimeBetweenStartAndStop()
        {
            CountingWorker worker = new CountingWorker(true, 0, 0);
            worker.startWorker();
            // stop is never set, yet the run-once worker still calls each hook once and ends.
            Assert.True(worker.ended.WaitOne(5000));
            MainRun.waitFor(() => !worker.isRunning());

            Assert.Equal(new[] { 1, 1, 1 }, new[] { worker.started, worker.runs, worker.stopped });
        }

        [Fact]
        public void LoopingRunsAgainUntilStopIsSet()
        {
            CountingWorker worker = new CountingWorker(false, 10, 3);
            worker.startWorker();
            // A second start while the worker is running adds no thread, so started stays 1.
            worker.startWorker();
            Assert.True(worker.ended.WaitOne(5000));

            // Setting stop on run 3 ends the loop after exactly three runs.
            Assert.Equal(new[] { 1, 3, 1 }, new[] { worker.started, worker.runs, worker.stopped });
        }

        [Fact]
        public void StopWakesASleepingWorkerAndStillEndsIt()
        {
            // A one-minute sleep that the worker never ends by itself.
            CountingWorker worker = new CountingWorker(false, 60000, 0);
            worker.startWorker();
            Thread.Sleep(200);

            Stopwatch watch = Stopwatch.StartNew();
            worker.stopWorker();

            // stopWorker returned within 5 seconds, so it woke the sleep. The counts and
            // isRunning, read straight after, show it also waited for the stop hook and the
            // thread's end.
            Assert.True(watch.ElapsedMilliseconds < 5000);
            Assert.Equal(1, worker.runs);
            Assert.Equal(1, worker.stopped);
            Assert.False(worker.isRunning());
        }
    }
}
