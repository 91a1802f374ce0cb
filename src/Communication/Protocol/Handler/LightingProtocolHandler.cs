/*
 * Applies gateway level replies to the devices of the Lighting widget given through setWidget. It
 * asks for their levels through its own GenericProtocol, made on the same socket handler. Replies
 * are claimed by their cbusSetLevel or cbusGetLevel command, and both are handled alike.
 * processResponse splits the address, level and ramp lists and pairs them by index. It sets the
 * level on every device whose application and group address both match, so one address can drive
 * several devices.
 */
using System;
using System.Collections.Generic;
using SoldeRa.Widget;

namespace SoldeRa.Communication.Protocol.Handler
{
    /// <summary>
    /// Passes gateway level replies on to every lighting device with that application and group
    /// address.
    /// </summary>
    public class LightingProtocolHandler : AbstractProtocolHandler
    {
        private Lighting lighting;
        private GenericProtocol protocol;

        public LightingProtocolHandler(XMLSocketHandler xmlsock_handler) : base(xmlsock_handler)
        {
            protocol = new GenericProtocol(xmlsock_handler);
        }

        protected override bool willProcess(string data)
        {
            // The exact quoted command text may sit anywhere after a leading <cbus_resp.
            return data.IndexOf("<cbus_resp") == 0
                && (data.IndexOf("command=\"cbusSetLevel\"") >= 0 || data.IndexOf("command=\"cbusGetLevel\"") >= 0);
        }

        public override void setWidget(AbstractWidget widget)
        {
            if (widget is Lighting)
            {
                lighting = (Lighting)widget;
            }
        }

        /// <summary>
        /// Asks for the levels of each application the devices use, once per application.
        /// </summary>
        public override void getCurrentStatus()
        {
            if (lighting != null)
            {
                // Applications already asked for: three devices on application 56 and one on 48
                // send just two getLevels calls.
                List<int> list_app = new List<int>();
                for (int i = 0; i < lighting.ArrayContent.Count; i++)
                {
                    // as rather than a cast, so an item that is not a LightingDevice is skipped
                    // instead of throwing.
                    LightingDevice device = lighting.ArrayContent[i] as LightingDevice;
                    if (device != null && !list_app.Contains(device.getApplication()))
                    {
                        list_app.Add(device.getApplication());
                        protocol.getLevels(device.getApplication());
                    }
                }
            }
        }

        /// <summary>
        /// addresses, levels and ramps are lists paired by index; ramps may be missing.
        /// </summary>
        public override void processResponse(string data)
        {
            if (lighting == null)
            {
                return;
            }
            string addresses = getPropValue(data, " addresses=");
            string levels = getPropValue(data, " levels=");
            string ramps = getPropValue(data, " ramps=");
            // A missing addresses or levels list, or an empty address list, ends the reply here,
            // before app is read. A missing ramps list is allowed.
            if (addresses == null || levels == null || addresses.Length == 0)
            {
                return;
            }
            int app = getNumber(data, "app");
            string[] list_address = addresses.Split(',');
            string[] list_level = levels.Split(',');
            string[] list_ramp = (ramps != null) ? ramps.Split(',') : new string[0];
            // Pairing stops at the shorter list: addresses "0x10,0x11,0x12" with levels "255,0"
            // update only groups 16 and 17.
            for (int i = 0; i < list_address.Length && i < list_level.Length; i++)
            {
                // A malformed entry throws and ends the reply part way, leaving the earlier pairs
                // already applied.
                int group_address = parseNumber(list_address[i]);
                int level = parseNumber(list_level[i]);
                // A pair with no ramp entry gets ramp 0.
                int ramp = (i < list_ramp.Length) ? parseNumber(list_ramp[i]) : 0;
                for (int j = 0; j < lighting.ArrayContent.Count; j++)
                {
                    LightingDevice device = lighting.ArrayContent[j] as LightingDevice;
                    if (device != null && device.getApplication() == app && device.getGroupAddress() == group_address)
                    {
                        device.setLevel(level, ramp);
                    }
                }
            }
        }
    }
}
