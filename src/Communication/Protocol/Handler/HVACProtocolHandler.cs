/*
 * Applies gateway replies for app 0xac to the matching devices of the HVAC widget given through
 * setWidget. Until that widget is set, replies are ignored and no status is asked for.
 * getCurrentStatus asks each device's own protocol object to refresh its single zone group on its
 * network. processResponse reads the command, network and zone_group attributes. For each device
 * with both numbers equal, it dispatches on the command name to a zone on/off, mode or temperature
 * event.
 */
using System;
using System.Collections.Generic;
using SoldeRa.Widget;

namespace SoldeRa.Communication.Protocol.Handler
{
    /// <summary>
    /// Passes gateway air-conditioning replies (app 0xac) on to the device with that network and
    /// zone group.
    /// </summary>
    public class HVACProtocolHandler : AbstractProtocolHandler
    {
        private HVAC hvac;

        public HVACProtocolHandler(XMLSocketHandler xmlsock_handler) : base(xmlsock_handler)
        {
        }

        protected override bool willProcess(string data)
        {
            // The reply must begin with <cbus_resp, not merely contain it. The app test matches
            // the quoted lowercase text only, so app="0xAC" is not claimed.
            return data.IndexOf("<cbus_resp") == 0 && data.IndexOf("app=\"0xac\"") >= 0;
        }

        public override void setWidget(AbstractWidget widget)
        {
            // Any other widget is ignored and leaves the stored one unchanged.
            if (widget is HVAC)
            {
                hvac = (HVAC)widget;
            }
        }

        public override void getCurrentStatus()
        {
            if (hvac != null)
            {
                for (int i = 0; i < hvac.ArrayContent.Count; i++)
                {
                    HVACDevice device = (HVACDevice)hvac.ArrayContent[i];
                    device.protocol.refreshAirCon(device.network, new List<int> { device.zone_group });
                }
            }
        }

        public override void processResponse(string data)
        {
            if (hvac == null)
            {
                return;
            }
            string command = getPropValue(data, " command=");
            // Read before the loop, so a reply missing network or zone_group throws before any
            // device changes, and the socket handler's catch drops it.
            int network = getNumber(data, "network");
            int zone_group = getNumber(data, "zone_group");
            for (int i = 0; i < hvac.ArrayContent.Count; i++)
            {
                HVACDevice device = (HVACDevice)hvac.ArrayContent[i];
                if (device.network != network || device.zone_group != zone_group)
                {
                    continue;
                }
                // An unknown command matches no branch, so matching devices are left as they are.
                if (command == "cbusSetZoneGroup")
                {
                    // Only a status of exactly 1 turns the zone on; 0 or any other number turns it
                    // off.
                    if (getNumber(data, "status") == 1)
                    {
                        device.eventHVACZoneOn();
                    }
                    else
                    {
                        device.eventHVACZoneOff();
                    }
                }
                else if (command == "cbusSetHVACMode")
                {
                    // Every attribute is parsed before the call, so one missing attribute throws
                    // and this device gets no event.
                    device.eventSetHVACMode(getZones(getNumber(data, "zone_list")), getNumber(data, "hvac_mode"), getNumber(data, "hvac_type"),
                        getNumber(data, "temp"), getNumber(data, "flags"), getNumber(data, "fan_mode"), getNumber(data, "fan_speed"));
                }
                else if (command == "cbusZoneTemperature")
                {
                    device.eventZoneTemp(getZones(getNumber(data, "zone_list")), getNumber(data, "temp"));
                }
            }
        }

        /// <summary>
        /// zone_list is a bit mask: bit n is zone ID n, so 10 gives zones 1 and 3.
        /// </summary>
        private static List<int> getZones(int zone_list)
        {
            List<int> zones = new List<int>();
            // Tests bits 0 to 31, so ids come out in ascending order. A negative mask has bit 31
            // set and adds zone 31.
            for (int id = 0; id < 32; id++)
            {
                if ((zone_list & (1 << id)) != 0)
                {
                    zones.Add(id);
                }
            }
            return zones;
        }
    }
}
