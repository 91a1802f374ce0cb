/*
 * Ventilation mode whose setpoint is a fan speed between the device's fanspeed_min and
 * fanspeed_max, starting at the minimum. New values are shown on the default zone's FanSpeed
 * command rather than on this mode's own cmd_setpoint, whose step handlers do nothing. Raw values
 * use the fan scale instead of degrees.
 */
namespace SoldeRa.Widget
{
    using SoldeRa.Markup;
    using System;

    public class HVACModeFan : HVACMode
    {

        public HVACModeFan(HVACDevice hvac_device, int hvac_mode, string label) : base(hvac_device, hvac_mode, label, 3, 0x58, "fan")
        {
            this.setpoint_max = hvac_device.fanspeed_max;
            this.setpoint_min = hvac_device.fanspeed_min;
            this.setpoint = this.setpoint_min;
            this.cmd_setpoint = new CommandSetPoint();
        }

        public override void updateSetPoint(int new_value)
        {
            this.setpoint = new_value;
            this.hvac_device.DefaultZone.FanSpeed.SetPointValue = this.setpoint.ToString();
        }

        public override void setRawSetPoint(int raw_value)
        {
            // The value is stored without clamping; for example, raw 32767 with a maximum of 3
            // gives 3.
            this.updateSetPoint(Convert.ToInt32(this.hvac_device.rawToFanspeed(raw_value)));
        }

        /// <summary>
        /// For example, speed 1 with a maximum of 3 sends (int)10922.3, which is 10922.
        /// </summary>
        public override int getRawSetPoint()
        {
            return (int)(this.hvac_device.fanspeedToRaw(this.setpoint));
        }


        private class CommandSetPoint : CommandDimBigH
        {
            public CommandSetPoint() : base("Set Point", true)
            {
            }

            public override void stepUp()
            {
            }

            public override void stepDown()
            {
            }
        }
    }
}
