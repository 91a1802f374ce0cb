using System;
using Microsoft.MediaCenter.UI;
using SoldeRa.Utilities;
using SoldeRa.Communication.Protocol;
using System.Threading;

namespace SoldeRa.Widget
{
    /// <summary>
    /// Timer switch widget for cbus messages
    /// </summary>
    public class TimerWidget : BasicDimmerSwitchDisplay
    {
        //pegged duration in secs
        public int duration;

        //return level when timer is due
        public int level_return;

        //on level when start of timer
        public int level_target;

        //flag
        private Boolean isrunning;

        //worker
        private WorkerTimer worker;

        /// <summary>
        /// Constructor
        /// </summary>
        public TimerWidget()
            : base()
        {
            // WorkerTimer reads duration in its constructor, which runs here while duration is
            // still 0. The sleep length actually used is read from duration inside run.
            worker = new WorkerTimer(this);
        }

        /// <summary>
        /// Flag for timer running
        /// </summary>
        public Boolean IsTimerRunning
        {
            get
            {
                return this.isrunning;
            }
            set
            {
                isrunning = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("IsTimerRunning");
                });
            }
        }

        /// <summary>
        /// Function that perform when clicked
        /// </summary>
        protected override void clickedFunction()
        {
            // If idle, starts the pulse on the network and a local worker whose lifetime drives
            // IsTimerRunning. If running, cancels by sending level 0 (not level_return) and
            // stopping the worker.
            if (isrunning == false)
            {
                protocol.pulse(app_no, network, group_address, level_target, level_return, duration, ramprate);
                worker.startWorker();
            }
            else
            {
                protocol.setLevel(app_no, network, group_address, 0, 0);
                worker.stopWorker();
            }
        }
        
        /// <summary>
        /// Does not implement here
        /// </summary>
        public override void dimmUp()
        {
            // Timers cannot be stepped; up and down presses do nothing.
            return;
        }

        /// <summary>
        /// Does not implement here
        /// </summary>
        public override void dimmDown()
        {
            return;
        }

        //--- subclass ---//

        /// <summary>
        /// Worker thread
        /// </summary>
        private class WorkerTimer : ThreadWorker
        {
            private TimerWidget timer;
            public WorkerTimer(TimerWidget timer)
                : base(true)
            {
                this.timer = timer;
                this.isleep = timer.duration * 1000;
            }

            /// <summary>
            /// When thread is begin
            /// </summary>
            public override void threadStarted()
            {
                // IsTimerRunning stays true for the worker's whole life, which is what the UI
                // binds to.
                timer.IsTimerRunning = true;
            }

            /// <summary>
            /// When thread has ended
            /// </summary>
            public override void threadStopped()
            {
                timer.IsTimerRunning = false;
                // Ending the timer also halts any level animation still running.
                timer.worker_setlabel.stopWorker();
            }

            /// <summary>
            /// Thread's loop function
            /// </summary>
            public override void run()
            {
                if (timer.duration > 0)
                {
                    try
                    {
                        // duration is in seconds: 30 sleeps 30000 ms. A value of 0 or less skips
                        // the sleep, so run returns at once. An exception during the sleep is
                        // swallowed.
                        Thread.Sleep(timer.duration * 1000);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
