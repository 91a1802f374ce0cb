/*
 * Heat, cool and heat-cool modes whose setpoint is kept in whole degrees Celsius between the
 * device's temperature_min and temperature_max, starting at the minimum. The step buttons of its
 * CommandSetPoint call the base stepUp and stepDown, and each change is shown in °C or °F
 * according to the device's metric flag.
 */
namespace SoldeRa.Widget
{
    using SoldeRa.Markup;

    public class HVACModeTemperature : HVACMode
    {
        public HVACModeTemperature(HVACDevice hvac_device, int hvac_mode, string label, string icon) : base(hvac_device, hvac_mode, label, 3, 0x50, icon)
        {
            this.setpoint_max = hvac_device.temperature_max;
            this.setpoint_min = hvac_device.temperature_min;
            this.setpoint = this.setpoint_min;
            this.cmd_setpoint = new CommandSetPoint(this);
            // Must follow the creation of cmd_setpoint, which updateSetPoint writes to.
            this.updateSetPoint(this.setpoint);
        }

        /// <summary>
        /// setpoint always holds Celsius; only the shown text is converted and truncated, so 22 °C
        /// shows as 71 °F. The unit is rewritten on every call, so a change to metric shows at the
        /// next update.
        /// </summary>
        public override void updateSetPoint(int new_value)
        {
            this.setpoint = new_value;
            
            if( this.hvac_device.metric == true )
            {
                this.cmd_setpoint.SetPointValue = this.setpoint.ToString();
            }
            else
            {
                this.cmd_setpoint.SetPointValue = ((int)this.hvac_device.getFahrenheit(this.setpoint)).ToString();
            }

            if (this.hvac_device.metric == true)
            {
                this.cmd_setpoint.SetPointUnit = "°C";
            }
            else
            {
                this.cmd_setpoint.SetPointUnit = "°F";
            }
            
        }

        private class CommandSetPoint : CommandDimBigH
        {
            private HVACModeTemperature mode;

            public CommandSetPoint(HVACModeTemperature mode) : base("Set Point")
            {
                this.mode = mode;
            }

            public override void stepUp()
            {
                this.mode.stepUp();
            }

            public override void stepDown()
            {
                this.mode.stepDown();
            }
        }
    }
}
