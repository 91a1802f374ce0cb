/*
 * Mode with ID 0, which getActiveZoneList and getDefaultZone treat as inactive. Its setpoint stays
 * at the base default of 22, shown once by the constructor, because updateSetPoint ignores new
 * values and the step handlers do nothing.
 */
namespace SoldeRa.Widget
{
    using SoldeRa.Markup;

    public class HVACModeOff : HVACMode
    {
        public HVACModeOff(HVACDevice hvac_device) : base(hvac_device, 0, "Off", 0xff, 0x40, "off")
        {
            this.cmd_setpoint = new CommandSetPoint();
            this.cmd_setpoint.SetPointValue = this.setpoint.ToString();
        }

        /// <summary>
        /// Empty, so setRawSetPoint, stepUp and stepDown leave setpoint at 22 and the display
        /// unchanged.
        /// </summary>
        public override void updateSetPoint(int new_value)
        {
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
