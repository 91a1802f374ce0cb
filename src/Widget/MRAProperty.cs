/*
 * Models one MRA audio property such as volume, bass or treble as a dimmer. dimmUp and dimmDown
 * change only the pending DelayLightingLevelPercent, then start a single worker that waits
 * delay_secs and sends whatever pending value is current at that moment. Incoming setLevel calls
 * update the shown percentages only and send nothing back.
 */
using Microsoft.MediaCenter.UI;
using SoldeRa.Communication.Protocol;
using System.Threading;
using SoldeRa.Utilities;


namespace SoldeRa.Widget
{
    /// <summary>
    /// Property for MRA990D --- using dimmer
    /// </summary>
    public class MRAProperty : BasicDimmerSwitch
    {
        /// <summary>
        /// Delay in secs before sending dimmer level
        /// </summary>
        public int delay_secs;

        /// <summary>
        /// Separate from the inherited worker_setlevel, so the debounced level sends do not share
        /// the click worker.
        /// </summary>
        private WorkerSetLevel worker_dimming;

        /// <summary>
        /// Constructor
        /// </summary>
        public MRAProperty() : base()
        {
            worker_dimming = new WorkerSetLevel(new WorkerDimming(this));
        }

        /// <summary>
        /// Set light level from cbus
        /// use to update ui only
        /// </summary>
        /// <param name="new_level"></param>
        public override void setLevel(int new_level, int ramp)
        {
            // The raw level is converted with levelToPercent, and the pending value is reset to it
            // so that both bars agree after an update.
            this.level = new_level;
            LightingLevelPercent = CBusFormula.levelToPercent(this.level);
            DelayLightingLevelPercent = this.LightingLevelPercent;

        }

        public override void dimmUp()
        {
            // Steps up only from below 100, for example 95 plus 10 gives 105, and dimming() then
            // applies cropPercentage.
            if (DelayLightingLevelPercent < 100)
            {
                DelayLightingLevelPercent += increment_percent;
                dimming();
            }
        }

        /// <summary>
        /// Perform dimm down function
        /// </summary>
        public override void dimmDown()
        {
            if (DelayLightingLevelPercent > 0)
            {
                DelayLightingLevelPercent -= increment_percent;
                dimming();
            }
        }

        //dimming
        private void dimming()
        {
            DelayLightingLevelPercent = CBusFormula.cropPercentage(DelayLightingLevelPercent);
            // Presses made while the worker waits only move the pending value, so several presses
            // within delay_secs end in one send of the latest value.
            if (worker_dimming.isRunning() == false)
            {
                worker_dimming.startWorker();
            }
        }

        //dimming function
        private void dimmingFunction()
        {
            if (this.delay_secs > 0)
            {
                // The wait happens on the worker thread, so the UI keeps taking presses; the value
                // is read after the sleep.
                Thread.Sleep(delay_secs * 1000);
            }
            protocol.setLevel(app_no, network, group_address, CBusFormula.percentToLevel(DelayLightingLevelPercent), 0);
        }

        //--- function ---//

        private class WorkerDimming : InterfaceSetLevel
        {
            private MRAProperty mraproperty;
            public WorkerDimming(MRAProperty mraproperty)
            {
                this.mraproperty = mraproperty;
            }

            public void workerFunction()
            {
                mraproperty.dimmingFunction();
            }
        }
    }
}
