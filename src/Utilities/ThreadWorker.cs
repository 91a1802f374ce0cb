using System;
using System.Threading;

namespace SoldeRa.Utilities
{
    /// <summary>
    /// Runs run() on a background thread of its own: once, or again and again with isleep
    /// milliseconds between runs until stop is set. threadStarted and threadStopped frame the
    /// runs, and threadStopped runs even when a stop interrupts a sleep.
    /// </summary>
    public abstract class ThreadWorker
    {
        //sleep between runs in milliseconds
        protected int isleep;

        //set to end the worker after the current run
        protected bool stop;

        //false skips the sleep before the next run
        protected bool sleep;

        private bool run_once;
        private Thread thread;
        private Object lock_obj = new Object();

        public ThreadWorker(bool run_once)
        {
            this.run_once = run_once;
        }

        public abstract void threadStarted();
        public abstract void threadStopped();
        public abstract void run();

        /// <summary>
        /// Starts the thread unless one is running already.
        /// </summary>
        public void startWorker()
        {
            lock (lock_obj)
            {
                if (isRunning())
                {
                    return;
                }
                stop = false;
                sleep = true;
                thread = new Thread(work);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Sets stop, wakes a sleeping worker and waits for it to end, unless called from the
        /// worker's own thread.
        /// </summary>
        public void stopWorker()
        {
            Thread worker_thread;
            lock (lock_obj)
            {
                stop = true;
                worker_thread = thread;
            }
            if (worker_thread != null && worker_thread != Thread.CurrentThread && worker_thread.IsAlive)
            {
                worker_thread.Interrupt();
                worker_thread.Join();
            }
        }

        public bool isRunning()
        {
            Thread worker_thread = thread;
            return worker_thread != null && worker_thread.IsAlive;
        }

        private void work()
        {
            try
            {
                threadStarted();
                run();
                while (!run_once && !stop)
                {
                    if (sleep && isleep > 0)
                    {
                        Thread.Sleep(isleep);
                    }
                    if (!stop)
                    {
                        run();
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
            }
            try
            {
                threadStopped();
            }
            catch (ThreadInterruptedException)
            {
            }
        }
    }
}
