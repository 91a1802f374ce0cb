/*
 * HVACDevice variant that adds zones with IDs 1 to 4 after the base class's index-0 zone, none of
 * them in DisplayZones. Its DefaultZone and active-zone mask depend only on the_zone, and
 * DefaultZone falls back to index 0 while the_zone is null.
 */
namespace SoldeRa.Widget
{
    using SoldeRa.Config;
    using System;

    public class HVACDeviceSingle : HVACDevice
    {
        public HVACZone the_zone;
        public HVACDeviceSingle(AddInConfig config) : base(config)
        {
            this.lst_zones.Add(new HVACZoneSingle(this, 1, "zone 1"));
            this.lst_zones.Add(new HVACZoneSingle(this, 2, "zone 2"));
            this.lst_zones.Add(new HVACZoneSingle(this, 3, "zone 3"));
            this.lst_zones.Add(new HVACZoneSingle(this, 4, "zone 4"));
        }
        
        /// <summary>
        /// Only this property is overridden; getDefaultZone, which HVACMode.stepUp and stepDown
        /// call, still runs the base search over all five zones.
        /// </summary>
        public override HVACZone DefaultZone
        {
            get
            {
                if (this.the_zone != null)
                {
                    return this.the_zone;
                }
                else
                {
                    return this.lst_zones[0];
                }
            }
        }

        /// <summary>
        /// the_zone must be set before any mode command or this throws; with the_zone's ID at 2 the
        /// mask is 4, whatever modes the other zones hold.
        /// </summary>
        public override int getActiveZoneList()
        {
            return (int) Math.Pow(2, this.the_zone.ID);
        }
    }
}
