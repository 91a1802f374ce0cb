using System;
using Microsoft.MediaCenter.UI;
using SoldeRa.Communication.Protocol;
using SoldeRa.Utilities;

namespace SoldeRa.Widget
{
    /// <summary>
    /// General dimmer switch with display as thread
    /// </summary>
    public abstract class BasicDimmerSwitchDisplay : BasicDimmerSwitch
    {
        //worker that updates display label
        protected WorkerSetLabel worker_setlabel;

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicDimmerSwitchDisplay()
            : base()
        {
            worker_setlabel = new WorkerSetLabel(this);
        }

        /// <summary>
        /// --- begin device interface ---//
        /// thread manage the change of light level
        /// </summary>
        /// <param name="new_level"></param>
        public override void setLevel(int new_level, int ramp)
        {
            // The raw level is stored at once. level_percent and the display move toward it step
            // by step in the worker.
            this.level = new_level;
            worker_setlabel.setNewLabel(new_level, ramp);
        }
        //--- end ---//


        //--- super class ---//

        /// <summary>
        /// Thread that manage the change in lighting level - animation
        /// </summary>
        protected class WorkerSetLabel : ThreadWorker
        {
            //target basic switch object
            protected BasicDimmerSwitchDisplay dimmer_switch;

            //gained percentage
            private int percent_diff;
            
            //target percentage
            private int percent_target;

            //boolean --- is to determine that is to control the level at the end of loop
            public Boolean flag_updatelevel;

            public WorkerSetLabel(BasicDimmerSwitchDisplay dimmer_switch)
                : base(false)//each thread that does not require cancellation must be set false
            {
                this.dimmer_switch = dimmer_switch;
            }

            //set new label
            public void setNewLabel(int new_level, int ramp)
            {
                // A running animation is stopped first. A new level then restarts from wherever
                // level_percent currently is, not from the old target.
                stopWorker();//stop worker
                percent_target = CBusFormula.levelToPercent(new_level);

                //calculate the sleep interval
                double ramp_rate = CBusFormula.getRampRateSecs(ramp) * 1000; //ramp rate in milliseconds
                // A zero sleep means no ramp, and run jumps straight to the target.
                isleep = 0;
                if (ramp_rate > 0)
                {
                    isleep = (int)(ramp_rate / 100 * dimmer_switch.increment_percent); //divided into steps
                }

                startWorker();//start worker
            }

            //--- sub class implement the thread function ---//

            /// <summary>
            /// When thread is begin - Implement as abstract
            /// </summary>
            public override void threadStarted()
            {
                //set percentage of change
                percent_diff = percent_target - dimmer_switch.level_percent;
            }

            /// <summary>
            /// When thread has ended - Implement as event handler
            /// </summary>
            public override void threadStopped()
            {
                // Once the animation ends, the pending level is brought back in line with the
                // shown level.
                dimmer_switch.DelayLightingLevelPercent = dimmer_switch.level_percent; //update display label

                //if it involve delay update, send level here at the end, else it involve direct update
                if (flag_updatelevel && dimmer_switch.LightingLevelPercent > CBusFormula.level_lowest_dim)
                {
                    // Sent only when flag_updatelevel is true and the level is above
                    // level_lowest_dim. Nothing in this class sets the flag true. It is cleared so
                    // a later stop does not send again.
                    dimmer_switch.protocol.setLevel(dimmer_switch.app_no, dimmer_switch.network, dimmer_switch.group_address, CBusFormula.percentToLevel(dimmer_switch.LightingLevelPercent), 0);
                    flag_updatelevel = false;
                }
            }

            /// <summary>
            /// Thread's loop function - Implement as abstract
            /// </summary>
            public override void run()
            {
                // Each call moves one increment. Setting stop ends the animation.
                if (isleep <= 0)//no sleep, update final result, stop and exit
                {
                    dimmer_switch.LightingLevelPercent = percent_target; //update display label
                    this.stop = true;
                }
                else if (percent_diff > 0)//dimm up
                {
                    // Overshoot is clamped to the target. From 40 to 75 with 10% steps the display
                    // shows 50, 60, 70, then 75, because 80 passed the target.
                    dimmer_switch.level_percent += dimmer_switch.increment_percent;

                    //if target reached //stop and exit
                    if (dimmer_switch.level_percent >= percent_target)
                    {
                        dimmer_switch.LightingLevelPercent = percent_target; //update display label
                        this.stop = true;
                        return;
                    }
                    dimmer_switch.LightingLevelPercent = dimmer_switch.level_percent; //update display label
                }
                else if (percent_diff < 0)//dimm down
                {
                    dimmer_switch.level_percent -= dimmer_switch.increment_percent;

                    //if target reached and exit
                    if (dimmer_switch.level_percent <= percent_target)
                    {
                        dimmer_switch.LightingLevelPercent = percent_target; //update display label
                        this.stop = true;
                        return;
                    }
                    dimmer_switch.LightingLevelPercent = dimmer_switch.level_percent; //update display label
                }
                else
                {
                    // percent_diff is 0, so the target equals the start and nothing animates.
                    this.stop = true;//nothing to do, stop and exit
                    return;
                }

                //--- end ---//
            }
        }
    }
}
