/*
 * A Command item for a large readout with optional step buttons. The value and unit are plain
 * strings that the owner sets, and each set queues a change notice to the UI through
 * Application.DeferredInvoke. stepUp and stepDown are empty virtual hooks here.
 */
using System;
using Microsoft.MediaCenter.UI;

namespace SoldeRa.Markup
{
    /// <summary>
    /// Large value display with step buttons, such as a setpoint. Subclasses give the steps.
    /// </summary>
    public class CommandDimBigH : Command
    {
        private String setpoint_value = "";
        private String setpoint_unit = "";
        /// <summary>
        /// Fixed at construction: NoSteps has no setter and fires no notice, so it never changes
        /// afterwards.
        /// </summary>
        private Boolean no_steps;

        //constructor
        public CommandDimBigH(String description)
            : this(description, false)
        {
        }

        /// <summary>
        /// no_steps true shows the value without step buttons.
        /// </summary>
        public CommandDimBigH(String description, Boolean no_steps)
            : base()
        {
            this.Description = description;
            this.no_steps = no_steps;
        }

        //--- getter ui binding ---//
        public Boolean NoSteps
        {
            get { return this.no_steps; }
        }

        public String SetPointValue
        {
            get { return this.setpoint_value; }
            set
            {
                // The text is shown as given, with no parsing or range check, so the caller
                // decides its format, such as decimals.
                this.setpoint_value = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("SetPointValue");
                });
            }
        }

        public String SetPointUnit
        {
            get { return this.setpoint_unit; }
            set
            {
                this.setpoint_unit = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("SetPointUnit");
                });
            }
        }

        /// <summary>
        /// Does nothing in this class, so a press on a plain CommandDimBigH leaves SetPointValue
        /// unchanged. An override has to set SetPointValue itself for the readout to move.
        /// </summary>
        public virtual void stepUp()
        {
        }

        public virtual void stepDown()
        {
        }
    }
}
