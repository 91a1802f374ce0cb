namespace SoldeRa.Widget
{
    using SoldeRa.Markup;
    using Microsoft.MediaCenter.UI;
    using System;

    /// <summary>
    /// One zone of an air-conditioning device: the mode the network last reported for it, its
    /// temperature and its fan.
    /// </summary>
    public class HVACZone : ModelItem
    {
        private HVACDevice hvac_device;
        private int id;
        private string label;
        private HVACMode mode;
        private int temperature;
        private CommandDimBigH cmd_fanspeed;

        //set once the network has reported a mode for this zone
        public Boolean flag_updated;

        public int fanmode;
        public int fanspeed;

        public HVACZone(HVACDevice hvac_device, int id, string label)
        {
            this.hvac_device = hvac_device;
            this.id = id;
            this.label = label;
            this.mode = new HVACModeOff(hvac_device);
            this.cmd_fanspeed = new CommandDimBigH("Fan Speed", true);
        }

        #region UIProperties
        public int ID
        {
            get { return this.id; }
        }

        public string Label
        {
            get { return this.label; }
        }

        public HVACMode Mode
        {
            get { return this.mode; }
        }

        public int Temperature
        {
            get { return this.temperature; }
            set
            {
                this.temperature = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("Temperature");
                });
            }
        }

        public CommandDimBigH FanSpeed
        {
            get { return this.cmd_fanspeed; }
        }
        #endregion UIProperties

        /// <summary>
        /// Takes the mode the network reported, with its raw setpoint, fan mode and speed.
        /// </summary>
        public void newMode(int mode, int type, int raw_setpoint, int flags, int fan_mode, int aux_fanspeed)
        {
            HVACMode new_mode = this.hvac_device.createMode(mode);
            new_mode.setRawSetPoint(raw_setpoint);
            this.fanmode = fan_mode;
            this.fanspeed = Convert.ToInt32(this.hvac_device.auxToFanspeed(aux_fanspeed));
            this.cmd_fanspeed.SetPointValue = this.fanspeed.ToString();
            this.mode = new_mode;
            this.flag_updated = true;
            Application.DeferredInvoke(delegate(object sender)
            {
                this.FirePropertyChanged("Mode");
            });
        }
    }

    /// <summary>
    /// The base zone of a device, ID 0, or one of its numbered zones.
    /// </summary>
    public class HVACZoneSingle : HVACZone
    {
        public HVACZoneSingle(HVACDevice hvac_device) : base(hvac_device, 0, "")
        {
        }

        public HVACZoneSingle(HVACDevice hvac_device, int id, string label) : base(hvac_device, id, label)
        {
        }
    }
}
