/*
 * Represents one HVAC unit as a clickable command with a list of zones, each holding a mode object
 * made by createMode. A click starts a WorkerExec, which runs clicked to switch the unit's zone
 * group on or off through the protocol and request a refresh; clicked does not change IsPowerOn,
 * which eventHVACZoneOn and eventHVACZoneOff set. Incoming temperature and mode events are routed
 * to the zones whose IDs are listed, and property-change notifications are queued with
 * Application.DeferredInvoke so the UI re-reads IsPowerOn and DefaultZone. setProtocol must be
 * called before any click or mode command, since protocol is used without a null check, and the
 * conversion methods map degrees and fan steps to the protocol's raw scales.
 */
namespace SoldeRa.Widget
{
    using SoldeRa.Communication.Protocol;
    using SoldeRa.Config;
    using SoldeRa.Utilities;
    using Microsoft.MediaCenter.UI;
    using System;
    using System.Collections.Generic;

    public abstract class HVACDevice : Command
    {
        private WorkerExec worker;
    	private Boolean power_on;
        public int network;
        public int zone_group;
        public string label;
        public Boolean metric;
        /// <summary>
        /// arr_zones backs DisplayZones and receives only zones passed to addZone; lst_zones also
        /// holds the zone created in the constructor and is what lookups and event handlers search.
        /// </summary>
        private ArrayListDataSet arr_zones;
        public List<HVACZone> lst_zones;
        public int fanspeed_min;
        public int fanspeed_max;
        public int temperature_min;
        public int temperature_max;
        public GenericProtocol protocol;
        private AddInConfig config;

        public HVACDevice(AddInConfig config)
        {
            this.label = "";
            this.metric = true;
            this.arr_zones = new ArrayListDataSet();
            this.lst_zones = new List<HVACZone>();
            // These limits are copied by the mode objects when createMode builds them, so changing
            // them afterwards does not alter an existing mode's range.
            this.fanspeed_min = 1;
            this.fanspeed_max = 3;
            this.temperature_min = 10;
            this.temperature_max = 50;
            this.config = config;

            // Index 0 always holds this zone, which getDefaultZone uses as its fallback, so
            // lst_zones is never empty.
            this.lst_zones.Add(new HVACZoneSingle(this));
            
            // creating the threaded operator
            this.worker = new WorkerExec();
            // The Invoked handler below only starts the worker; clicked runs when WorkerExec
            // executes it.
            this.worker.event_exec += new WorkerExec.ExecFunction(this.clicked);
            
            // listening to the click action of the button
            this.Invoked += delegate(object sender, EventArgs args)
            {
                this.worker.startWorker();   
            };

        }

        /// <summary>
        /// Sends 0 to switch the zone group off when IsPowerOn is true and 1 otherwise, then asks
        /// refreshAirCon for that single zone group.
        /// </summary>
        private void clicked(EventArgs args)
        {
            List<int> affected_zone_groups = new List<int>();
            affected_zone_groups.Add(this.zone_group);

            if (this.IsPowerOn == true)
            {
                this.protocol.setZoneGroup(this.network, this.zone_group, 0);
            }
            else
            {
                this.protocol.setZoneGroup(this.network, this.zone_group, 1);
            }

            this.protocol.refreshAirCon(this.network, affected_zone_groups);
        }
        
            
        public void setProtocol(GenericProtocol protocol)
        {
            this.protocol = protocol;
        }
        
        /// <summary>
        /// For example, 212 °F gives (180 × 5) / 9 = 100 °C.
        /// </summary>
        public double getCelsius(double fahrenheit)
        {
            return ((fahrenheit - 32) * 5) / 9;
        }

        /// <summary>
        /// For example, 22 °C gives 198 / 5 + 32 = 71.6 °F.
        /// </summary>
        public double getFahrenheit(double celsius)
        {
            return (celsius * 9) / 5 + 32;
        }

        /// <summary>
        /// Raw temperatures count 1/256 degree, so 22 becomes 5632.
        /// </summary>
        public int temperatureToRaw(int temperature)
        {
            return temperature * 256;
        }
        
        /// <summary>
        /// Scales a speed onto 0 to 63 relative to fanspeed_max; with the default maximum of 3,
        /// speed 2 gives 42.
        /// </summary>
        public double fanspeedToAux(double speed)
        {
            return (speed / fanspeed_max) * 63;
        }
        
        /// <summary>
        /// Scales onto 0 to 32767; with a maximum of 3, speed 1 gives about 10922.3.
        /// </summary>
        public double fanspeedToRaw(double speed)
        {
            return ( speed / fanspeed_max ) * 32767;
        }

        /// <summary>
        /// Reads raw as a 16-bit two's-complement value in 1/256 degree. 65024 (0xFE00) inverts to
        /// 511, plus 1 is 512, divided by 256 is 2, so the result is -2, while 5632 gives 22.
        /// Convert.ToInt32 rounds half to even, so 5760 (22.5) gives 22.
        /// </summary>
        public int rawToTemperature(int raw_value)
        {
            int ret = 0;
            if (raw_value >= 32768)
            {
                ret = Convert.ToInt32( ((~raw_value & 0xFFFF) + 1) / 256.0 );
                ret *= -1;
            }
            else
            {
                ret = Convert.ToInt32(raw_value / 256.0);
            }

            return ret;
        }

        public double auxToFanspeed(double level)
        {
            return (level / 63) * fanspeed_max;
        }

        /// <summary>
        /// Inverse of fanspeedToRaw, with the same two's-complement handling for 32768 and above.
        /// 32767 gives fanspeed_max, and 16384 with a maximum of 3 gives 1.50005, which rounds to
        /// 2.
        /// </summary>
        public int rawToFanspeed(int raw_value)
        {
            int ret = 0;

            if (raw_value >= 32768)
            {
                ret = Convert.ToInt32((((~raw_value & 0xFFFF) + 1) / 32768.0) * fanspeed_max);
                ret *= -1;
            }
            else
            {
                ret = Convert.ToInt32((raw_value / 32767.0) * fanspeed_max);
            }

            return ret;
        }
        
        #region UIProperties
        public string Label
        {
            get
            {
                return this.label;
            }
        }

        public ArrayListDataSet DisplayZones
        {
            get
            {
                return this.arr_zones;
            }
        }

        /// <summary>
        /// Adds the zone to both lists, so it is shown and is also found by events and
        /// getDefaultZone.
        /// </summary>
        public void addZone(HVACZone new_zone)
        {
            this.arr_zones.Add(new_zone);
            this.lst_zones.Add(new_zone);
        }

        /// <summary>
        /// The setter stores the value and queues the notification through
        /// Application.DeferredInvoke instead of firing it inline, so it can be called off the UI
        /// thread.
        /// </summary>
        public Boolean IsPowerOn
        {
            get
            {
                return this.power_on;
            }

            set
            {
                this.power_on = value;
                Application.DeferredInvoke( delegate(object sender) 
                {
                    this.FirePropertyChanged("IsPowerOn");
                });
            }
        }

        /// <summary>
        /// Picks, in order: the first zone after index 0 whose mode is not Off, then zone 0 if its
        /// mode is not Off, then the first zone after index 0 with flag_updated set, then zone 0.
        /// With zone 0 Off, zone 1 Off but updated, and zone 2 in heat, zone 2 is chosen.
        /// </summary>
        public HVACZone getDefaultZone()
        {
            HVACZone ret = null;

            for (int i = 1; i < this.lst_zones.Count; i++)
            {
                HVACZone zone = this.lst_zones[i];

                if (zone.Mode.ModeId > 0)
                {
                    ret = zone;
                    break;
                }
            }
            
            if (ret == null && this.lst_zones[0].Mode.ModeId > 0)
            {
                ret = this.lst_zones[0];
            }

            if (ret == null)
            {
                for (int i = 1; i < this.lst_zones.Count; i++)
                {
                    HVACZone zone = this.lst_zones[i];

                    if (zone.flag_updated == true)
                    {
                        ret = zone;
                        break;
                    }
                }
            }

            if (ret == null)
            {
                ret = this.lst_zones[0];
            }

            return ret;
        }

        public virtual HVACZone DefaultZone
        {
            get
            {
                return this.getDefaultZone();
            }
        }

        /// <summary>
        /// Builds a bit mask with bit ID set for each zone whose mode is not Off; active zones with
        /// IDs 1 and 3 give 2 + 8 = 10, and 0 means no zone is active.
        /// </summary>
        public virtual int getActiveZoneList()
        {
            int zone_list = 0;

            for (int i = 0; i < this.lst_zones.Count; i++)
            {
                HVACZone zone = this.lst_zones[i];
                
                if (zone.Mode.ModeId > 0)
                {
                    zone_list += (int) Math.Pow(2, zone.ID);
                }
            }

            return zone_list;
        }

        /// <summary>
        /// DefaultZone is recomputed on every read, so this notification is what makes the UI pick
        /// up a different zone after a mode change.
        /// </summary>
        private void updateDefaultZoneStatus()
        {
            Application.DeferredInvoke(delegate(object sender) 
            {
                this.FirePropertyChanged("DefaultZone");
            });
        }
        #endregion UIProperties

        /// <summary>
        /// Mode IDs 1 to 3 give temperature modes, 4 gives ventilation, and any other value, 0
        /// included, gives Off.
        /// </summary>
        public HVACMode createMode(int mode_id)
        {
            HVACMode ret = null;

            if (mode_id == 1)
            {
                ret = new HVACModeTemperature(this, 1, "Heat", "heat");
            }
            else if (mode_id == 2)
            {
                ret = new HVACModeTemperature(this, 2, "Cool", "cool");
            }
            else if (mode_id == 3)
            {
                ret = new HVACModeTemperature(this, 3, "HeatCool", "heatcool");
            }
            else if (mode_id == 4)
            {
                ret = new HVACModeFan(this, 4, "Ventilation");
            }
            else
            {
                ret = new HVACModeOff(this);
            }
            return ret;
        }

        public void eventHVACZoneOff()
        {
            this.IsPowerOn = false;
        }

        public void eventHVACZoneOn()
        {
            this.IsPowerOn = true;
        }

        /// <summary>
        /// The raw value is converted once; zones whose IDs are not listed keep their temperature,
        /// and listed IDs with no matching zone are ignored.
        /// </summary>
        public void eventZoneTemp(List<int> affected_zones, int raw_temperature)
        {
            int temperature = this.rawToTemperature(raw_temperature);

            for (int i = 0; i < this.lst_zones.Count; i++)
            {
                HVACZone zone = this.lst_zones[i];
                for (int j = 0; j < affected_zones.Count; j++)
                {
                    if (zone.ID == affected_zones[j])
                    {
                        zone.Temperature = temperature;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Each matching zone builds its new mode from the raw values. The single DefaultZone
        /// notification comes after all zones are updated, since the change can alter which zone
        /// getDefaultZone selects.
        /// </summary>
        public void eventSetHVACMode(List<int> affected_zones, int mode, int type, int raw_setpoint, int flags, int fan_mode, int aux_fanspeed)
        {
            for (int i = 0; i < this.lst_zones.Count; i++)
            {
                HVACZone zone = this.lst_zones[i];

                for (int j = 0; j < affected_zones.Count; j++)
                {
                    if (zone.ID == affected_zones[j])
                    {
                        zone.newMode(mode, type, raw_setpoint, flags, fan_mode, aux_fanspeed);
                        break;
                    }
                }
            }

            this.updateDefaultZoneStatus();
        }
    }
}
