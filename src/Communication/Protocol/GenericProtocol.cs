/*
 * Builds one-line XML command strings and writes each one to the socket held by the shared
 * XMLSocketHandler. There is one method per request kind: project file, authentication, group
 * levels, pulses, triggers, scenes, air conditioning, security and user system IO. Each method
 * checks isConnected just before sending and silently drops the command otherwise, so nothing is
 * queued, retried or reported while disconnected. Some attributes are written in decimal and
 * others through intToHex, so every method fixes the form of each attribute it sends. Replies are
 * not read here; handlers such as SystemIOProtocolHandler match them.
 */
using System;
using System.Collections.Generic;
using SoldeRa.Config;

namespace SoldeRa.Communication.Protocol
{
    /// <summary>
    /// Subclasses and callers share the socket through xmlsock_handler, so every command goes out
    /// on whatever connection that handler currently holds.
    /// </summary>
    public class GenericProtocol
    {
        protected XMLSocketHandler xmlsock_handler;
        public GenericProtocol(XMLSocketHandler xmlsock_handler)
        {
            this.xmlsock_handler = xmlsock_handler;
        }
        /// <summary>
        /// Produces lowercase hex without padding, e.g. 202 gives "0xca" and 5 gives "0x5"; a
        /// negative number gives its 32-bit two's complement, so -1 gives "0xffffffff".
        /// </summary>
        public String intToHex(int integer)
        {
            return "0x" + Convert.ToString(integer, 16);
        }
        // xml request
        public void requestProjectXML()
        {
            if (xmlsock_handler.socket.isConnected())
            {
                xmlsock_handler.socket.sendCommand("<project-file-request/>");
            }
        }

        public void sendAuthKey(String auth_key)
        {
            if (xmlsock_handler.socket.isConnected())
            {
                // The key is escaped so quotes or angle brackets cannot break the attribute, and
                // the version from AddInConfig is sent with it.
                xmlsock_handler.socket.sendCommand("<cbus_auth_cmd value=\"" + System.Security.SecurityElement.Escape(auth_key) + "\" cdc_version=\""+AddInConfig.version_cdc+"\" />");
            }
        }

        // generic protocol
        public void getLevels(int application)
        {
            // Only the application is hex-encoded; the request always asks for 256 addresses, with
            // no network attribute.
            String hex_app = intToHex(application);
            String command = "<cbus_cmd app=\"" + hex_app + "\" command=\"cbusGetLevel\" numaddresses=\"256\" />";
            if (xmlsock_handler.socket.isConnected())
            {
                xmlsock_handler.socket.sendCommand(command);
            }
        }
        /// <summary>
        /// The string is inserted verbatim with no conversion, so passing "0x38" gives app="0x38"
        /// exactly as the int overload would for 56.
        /// </summary>
        public void getLevels(String hex_app)
        {
            String command = "<cbus_cmd app=\"" + hex_app + "\" command=\"cbusGetLevel\" numaddresses=\"256\" />";
            if (xmlsock_handler.socket.isConnected())
            {
                xmlsock_handler.socket.sendCommand(command);
            }
        }
		public void setLevel(int application, int network, int group_address, int level, int ramp)
		{
			String hex_app = intToHex(application);
            // Only the application goes through intToHex; network, group address, level and ramp
            // are written in decimal, e.g. setLevel(56, 254, 10, 255, 0) gives app="0x38" ...
            // addresses="10" levels="255" ramps="0".
            String command = "<cbus_cmd app=\"" + hex_app + "\" command=\"cbusSetLevel\" network=\"" + network + "\" numaddresses=\"1\" addresses=\"" + group_address + "\" levels=\"" + level + "\" ramps=\"" + ramp + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void pulse(int application, int network, int group_address, int level, int return_level, int duration, int ramp)
		{
			String hex_app = intToHex(application);
			// Unlike setLevel, the group address goes in a ga attribute and the ramp in ramprate,
			// with the return level and duration as decimal values.
			String command = "<cbus_cmd app=\"" + hex_app + "\" command=\"cbusPulse\" network=\"" + network + "\" ga=\"" + group_address + "\" duration=\"" + duration + "\" returnlevel=\"" + return_level + "\" level=\"" + level + "\" ramprate=\"" + ramp + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
        // Trigger
        public void getTriggerStates()
        {
            String command = "<cbus_cmd app=\"0xca\" command=\"cbusGetTriggerStates\" />";
            if (xmlsock_handler.socket.isConnected())
            {
                xmlsock_handler.socket.sendCommand(command);
            }
        }
        public void setTrigger(int network, int trigger_group, int action_selector)
        {
            String hex_trigger_group = intToHex(trigger_group);
            String hex_action_selector = intToHex(action_selector);
            // Reuses the cbusSetLevel command on the fixed trigger application: the trigger group
            // becomes the address and the action selector the level, both in hex, with no ramp;
            // e.g. group 10 and selector 255 give addresses="0xa" levels="0xff".
            String command = "<cbus_cmd app=\"0xca\" command=\"cbusSetLevel\" network=\"" + network + "\" numaddresses=\"1\" addresses=\"" + hex_trigger_group + "\" levels=\"" + hex_action_selector + "\" ramps=\"0\" />";
            if (xmlsock_handler.socket.isConnected())
            {
                xmlsock_handler.socket.sendCommand(command);
			}
		}
		// Scene Control
		public void setScene(int application, int scene_id)
		{
			String hex_app = intToHex(application);
			String hex_scene_id = intToHex(scene_id);
			// Both application and scene id are hex-encoded, and no network is sent.
			String command = "<cbus_cmd app=\"" + hex_app + "\" command=\"cbusSetScene\" scene_id=\"" + hex_scene_id + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void nudgeScene(int application, int scene_id, int nudgerate)
		{
			String hex_app = intToHex(application);
			String hex_scene_id = intToHex(scene_id);
			// The nudge rate goes out in decimal as the offset, with the ramp rate fixed at 0.
			String command = "<cbus_cmd app=\"" + hex_app + "\" command=\"cbusNudgeScene\" scene_id=\"" + hex_scene_id + "\" offset=\"" + nudgerate + "\" ramp_rate=\"0\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
        // Air Con
		public void refreshAirCon(int network, List<int> list_zone_group)
		{
			int len_list = list_zone_group.Count;
			// An empty list sends nothing at all, not even an empty command.
			if (len_list > 0)
			{
				String zone_groups = intToHex(list_zone_group[0]);
				for (int i = 1; i < len_list; i++)
				{
					// Builds a comma list with no trailing comma, e.g. zone groups [1, 16] give
					// "0x1,0x10" and numaddresses="2".
					zone_groups = zone_groups + "," + intToHex(list_zone_group[i]);
				}
				String command = "<cbus_cmd app=\"0xac\" command=\"cbusAirConRefresh\" numaddresses=\"" + len_list + "\" network=\"" + network + "\" addresses=\"" + zone_groups + "\" />";
				if (xmlsock_handler.socket.isConnected())
				{
					xmlsock_handler.socket.sendCommand(command);
				}
			}
		}
		public void setHVACMode(int network, int zone_group, int zone_list, int hvac_mode, int hvac_type, int temp, int flags, int fan_mode, int fan_speed)
		{
			// Every value here is written in decimal, including the zone group, unlike
			// refreshAirCon which hex-encodes zone groups.
			String command = "<cbus_cmd app=\"0xac\" command=\"cbusSetHVACMode\" network=\"" + network + "\" zone_group=\"" + zone_group + "\" zone_list=\"" + zone_list + "\" hvac_mode=\"" + hvac_mode + "\" hvac_type=\"" + hvac_type + "\" temp=\"" + temp + "\" flags=\"" + flags + "\" fan_mode=\"" + fan_mode + "\" fan_speed=\"" + fan_speed + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void setZoneGroup(int network, int zone_group, int status)
		{
			String command = "<cbus_cmd app=\"0xac\" command=\"cbusSetZoneGroup\" network=\"" + network + "\" zone_group=\"" + zone_group + "\" status=\"" + status + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
        // Security
		public void getSecurityArmedStatus()
		{
			String command = "<cbus_cmd app=\"0xd0\" command=\"cbusSecGetArmedStatus\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void getSecurityStatuses()
		{
			// The ten status types in the list match numaddresses="10"; changing one without the
			// other makes the count disagree with the list.
			String command = "<cbus_cmd app=\"0xd0\" command=\"cbusSecGetStatuses\" numaddresses=\"10\" status_type=\"0x0,0x1,0x2,0x3,0x4,0x5,0x6,0x7,0x8,0x9\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void getSecurityZoneStates(List<int> list_zones)
		{
			int len_list = list_zones.Count;
			if (len_list > 0)
			{
				// Same comma-list build as refreshAirCon, so [3, 12] gives zone_number="0x3,0xc";
				// an empty list sends nothing.
				String zones = intToHex(list_zones[0]);
				for (int i = 1; i < len_list; i++)
				{
					zones = zones + "," + intToHex(list_zones[i]);
				}
				String command = "<cbus_cmd app=\"0xd0\" command=\"cbusSecGetZoneStates\" numaddresses=\"" + len_list + "\" zone_number=\"" + zones + "\" />";
				if (xmlsock_handler.socket.isConnected())
				{
					xmlsock_handler.socket.sendCommand(command);
				}
			}
		}
		public void emulateSecurityKeypad(int network, String keypad_char)
		{
			// The key text is inserted as given, without the escaping used for the auth key and
			// system IO strings.
			String command = "<cbus_cmd app=\"0xd0\" command=\"cbusSecEmulateKeypad\" network=\"" + network
				+ "\" key=\"" + keypad_char
				+ "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void armSecuritySystem(int network, String arm_mode)
		{
			String command = "<cbus_cmd app=\"0xd0\" command=\"cbusSecArmSystem\" network=\"" + network
				+ "\" arm_mode=\"" + arm_mode
				+ "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		// SystemIO
		public void setUserSystemIOInt(int sio_index, int value, int numparams)
		{
			// The user system IO application is written as decimal 257, which is 0x101 in hex, the
			// form SystemIOProtocolHandler looks for in incoming data.
			String command = "<cbus_cmd app=\"257\" command=\"cbusSetUserSystemIOInt\" value=\"" + value + "\" sio_index=\"" + sio_index + "\" numparams=\"" + numparams + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void getUserSystemIOInt(int sio_index, int numparams)
		{
			String command = "<cbus_cmd app=\"257\" command=\"cbusGetUserSystemIOInt\" sio_index=\"" + sio_index + "\" numparams=\"" + numparams + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void setUserSystemIOStr(int sio_index, string value,int numparams)
		{
			// The string value is escaped so quotes or angle brackets in user text cannot break
			// the attribute.
			String command = "<cbus_cmd app=\"257\" command=\"cbusSetUserSystemIOStr\" value=\"" + System.Security.SecurityElement.Escape(value) + "\" sio_index=\"" + sio_index + "\" numparams=\""+numparams+"\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void getUserSystemIOStr(int sio_index,int numparams)
		{
			String command = "<cbus_cmd app=\"257\" command=\"cbusGetUserSystemIOStr\" sio_index=\"" + sio_index + "\" numparams=\"" + numparams + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void setUserSystemIOReal(int sio_index, double value, int numparams)
		{
			// Always two decimals and a point, e.g. 21.456 gives "21.46" and 5 gives "5.00", whatever
			// the current culture.
			String command = "<cbus_cmd app=\"257\" command=\"cbusSetUserSystemIOReal\" value=\"" + String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00}", value) + "\" sio_index=\"" + sio_index + "\" numparams=\"" + numparams + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void getUserSystemIOReal(int sio_index,int numparams)
		{
			String command = "<cbus_cmd app=\"257\" command=\"cbusGetUserSystemIOReal\" sio_index=\"" + sio_index + "\" numparams=\"" + numparams + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void setUserSystemIOBool(int sio_index,bool value,int numparams)
		{
			// The flag is sent as 1 or 0 rather than as the words true and false.
			int val = 0;
			if (value)
			{
				val = 1;
			}
			String command = "<cbus_cmd app=\"257\" command=\"cbusSetUserSystemIOBool\" value=\"" + val + "\" sio_index=\"" + sio_index + "\" numparams=\""+numparams+"\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
		public void getUserSystemIOBool(int sio_index,int numparams)
		{
			String command = "<cbus_cmd app=\"257\" command=\"cbusGetUserSystemIOBool\" sio_index=\"" + sio_index + "\" numparams=\"" + numparams + "\" />";
			if (xmlsock_handler.socket.isConnected())
			{
				xmlsock_handler.socket.sendCommand(command);
			}
		}
    }
}
