/*
 * Base for a mode button such as Heat, Cool, Ventilation or Off, tied to one HVACDevice. A click,
 * and each setpoint step, run setMode on a WorkerExec. setMode sends the device's active-zone
 * mask, this mode's ID, type, flags and raw setpoint, and the default zone's fan mode and fan
 * speed through the device's protocol. Subclasses set the setpoint range and cmd_setpoint, decide
 * through updateSetPoint how a new setpoint is stored and shown, and may override the raw
 * conversions.
 */
namespace SoldeRa.Widget
{
    using SoldeRa.Markup;
    using SoldeRa.Utilities;
    using Microsoft.MediaCenter.UI;
    using System;
    using System.Collections.Generic;

    public abstract class HVACMode : Command
    {
        protected WorkerExec worker_mode;
        public WorkerExec worker_setpoint;
        protected Image image;
        protected HVACDevice hvac_device;
        protected List<HVACZone> zones;
        protected string label;
        protected int setpoint_min;
        protected int setpoint_max;
        protected int setpoint;
        ///<summary>
        /// HVAC mode
        ///</summary>
        public int hvac_mode;

        ///<summary>
        /// HVAC system type
        ///</summary>
        public int hvac_type;

        ///<summary>
        /// various flags
        ///</summary>
        public int flags;

        protected CommandDimBigH cmd_setpoint;
        
        public HVACMode(HVACDevice hvac_device, int hvac_mode, string label, int hvac_type, int flags, string icon)
        {
            this.zones = new List<HVACZone>();
            this.label = "";
            this.setpoint = 22;
            this.hvac_type = 0xff;
            this.flags = 0x50;

            this.hvac_device = hvac_device;
            this.hvac_mode = hvac_mode;
            this.label = label;
            this.hvac_type = hvac_type;
            this.flags = flags;
            

            // The icon name is appended to the resource prefix, so "heat" loads hvac_heat.
            image = new Image("resx://SoldeRa/SoldeRa.Resources/hvac_" + icon);

            // creating the threaded operator
            this.worker_mode = new WorkerExec();
            // Both workers run setMode: worker_mode for clicks on this command, worker_setpoint
            // for stepUp and stepDown.
            this.worker_setpoint = new WorkerExec(3);
            this.worker_mode.event_exec += new WorkerExec.ExecFunction(this.setMode);
            this.worker_setpoint.event_exec += new WorkerExec.ExecFunction(this.setMode);
            
            // listening to the click action of the button
            this.Invoked += delegate(object sender, EventArgs args)
            {
                this.worker_mode.startWorker();   
            };

        }
        
        #region UIProperties
        public int ModeId
        {
            get
            {
                return this.hvac_mode;
            }
        }

        public string Label
        {
            get
            {
                return this.label;
            }
        }

        public Image Image
        {
            get
            {
                return this.image;
            }
        }

        public CommandDimBigH SetPoint
        {
            get
            {
                return this.cmd_setpoint;
            }
        }

        public abstract void updateSetPoint(int new_value);

        /// <summary>
        /// Acts only while the device's default zone is in a mode other than Off and the setpoint
        /// is below setpoint_max; the check uses that zone's current mode, not this object. From 22
        /// with a maximum of 50, the setpoint becomes 23 and is then sent.
        /// </summary>
        public void stepUp()
        {
            if (this.hvac_device.getDefaultZone().Mode.ModeId > 0 && this.setpoint < this.setpoint_max)
            {
                int new_temperature = this.setpoint + 1;

                if (new_temperature > this.setpoint_max)
                {
                    new_temperature = this.setpoint_max;
                }
                this.updateSetPoint(new_temperature);
                this.worker_setpoint.startWorker();
            }
        }

        /// <summary>
        /// Mirror of stepUp, with setpoint_min as the lower bound.
        /// </summary>
        public void stepDown()
        {
            if (this.hvac_device.getDefaultZone().Mode.ModeId > 0 && this.setpoint > this.setpoint_min)
            {
                int new_temperature = this.setpoint - 1;

                if (new_temperature < this.setpoint_min)
                {
                    new_temperature = this.setpoint_min;
                }
                this.updateSetPoint(new_temperature);
                this.worker_setpoint.startWorker();
            }
        }
        #endregion UIProperties

        /// <summary>
        /// With no active zone the mask is 0 and nothing is sent.
        /// </summary>
        public void setMode(EventArgs args)
        {
            int zone_list = this.hvac_device.getActiveZoneList();
            if (zone_list > 0)
            {
                // The fan speed is sent on the 0 to 63 scale, truncated, so speed 2 with a maximum
                // of 3 gives 42.
                this.hvac_device.protocol.setHVACMode(this.hvac_device.network, this.hvac_device.zone_group, zone_list, this.hvac_mode, this.hvac_type, this.getRawSetPoint(), this.flags, this.hvac_device.DefaultZone.fanmode, (int)this.hvac_device.fanspeedToAux(this.hvac_device.DefaultZone.fanspeed));
            }
        }

        /// <summary>
        /// Converts a raw 1/256-degree value to whole degrees before storing it; for example, 5632
        /// becomes 22.
        /// </summary>
        public virtual void setRawSetPoint(int raw_value)
        {
            this.updateSetPoint(this.hvac_device.rawToTemperature(raw_value));
        }
        
        /// <summary>
        /// For example, a setpoint of 22 is sent as 5632.
        /// </summary>
        public virtual int getRawSetPoint()
        {
            return this.hvac_device.temperatureToRaw(this.setpoint);
        }
    }
}
