// A plain stand-in for the gateway (a device that commands the network), not the real device.
// It keeps the network's state in memory and answers every request from that state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Attrs = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>;

namespace Gateway
{
    /// <summary>
    /// Stand-in gateway on 127.0.0.1: an XML socket (zero-byte framed messages) and a tiny HTTP
    /// responder that hands out the project key.
    /// </summary>
    public class GatewayServer
    {
        /// <summary>One XML connection: its socket, its authentication and its keep-alive clock.</summary>
        private class Client
        {
            public TcpClient tcp;
            public bool authenticated;
            public string last_minute;
            public readonly object write_lock = new object();
        }

        private const string key_path = "/lorsalix/resources/projectorkey.xml";
        private readonly int xml_port, http_port, keepalive_secs;
        private readonly string user, password, project_file;
        private string key;
        private TcpListener xml_listener, http_listener;
        private Timer keepalive_timer;
        private int connections;
        private readonly object state_lock = new object();
        private readonly List<Client> clients = new List<Client>();
        private readonly List<string> messages = new List<string>();
        private readonly Dictionary<int, SortedDictionary<int, int>> levels = new Dictionary<int, SortedDictionary<int, int>>();
        private readonly Dictionary<string, Timer> pulses = new Dictionary<string, Timer>();
        private readonly Dictionary<string, Attrs> zone_groups = new Dictionary<string, Attrs>();
        private readonly Dictionary<string, Attrs> hvac_modes = new Dictionary<string, Attrs>();
        private readonly Dictionary<string, string> system_io = new Dictionary<string, string>();

        /// <summary>Keeps the settings; nothing listens until start.</summary>
        public GatewayServer(int xml_port, int http_port, string user, string password, string project_file, int keepalive_secs)
        {
            this.xml_port = xml_port;
            this.http_port = http_port;
            this.user = user;
            this.password = password;
            this.project_file = project_file;
            this.keepalive_secs = keepalive_secs;
        }

        /// <summary>Number of XML connections accepted since start.</summary>
        public int Connections { get { return Interlocked.CompareExchange(ref connections, 0, 0); } }

        /// <summary>Makes a new key, starts both listeners and the keep-alive clock, and returns at once.</summary>
        public void start()
        {
            key = Guid.NewGuid().ToString("N");
            connections = 0;
            xml_listener = new TcpListener(IPAddress.Loopback, xml_port);
            http_listener = new TcpListener(IPAddress.Loopback, http_port);
            xml_listener.Start();
            http_listener.Start();
            startThread(acceptXml);
            startThread(acceptHttp);
            if (keepalive_secs > 0)
            {
                keepalive_timer = new Timer(_ => keepAliveTick(), null, keepalive_secs * 1000, keepalive_secs * 1000);
            }
        }

        /// <summary>Closes both listeners and every client, and stops all timers.</summary>
        public void stop()
        {
            xml_listener.Stop();
            http_listener.Stop();
            lock (state_lock)
            {
                if (keepalive_timer != null) keepalive_timer.Dispose();
                foreach (Timer t in pulses.Values) t.Dispose();
                pulses.Clear();
                foreach (Client c in clients) c.tcp.Close();
                clients.Clear();
            }
        }

        /// <summary>Copy of every message received on the XML socket, in order.</summary>
        public string[] received()
        {
            lock (state_lock) return messages.ToArray();
        }

        private static void startThread(ThreadStart body)
        {
            new Thread(body) { IsBackground = true }.Start();
        }

        // ---------------------------------------------------------------- HTTP
        private void acceptHttp()
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = http_listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => serveHttp(tcp));
            }
        }

        private void serveHttp(TcpClient tcp)
        {
            try
            {
                tcp.ReceiveTimeout = 5000;
                NetworkStream stream = tcp.GetStream();
                StringBuilder head = new StringBuilder();
                byte[] one = new byte[1];
                while (head.Length < 16384 && !head.ToString().EndsWith("\r\n\r\n") && stream.Read(one, 0, 1) == 1)
                {
                    head.Append((char)one[0]);
                }
                string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                string[] request = lines.Length > 0 ? lines[0].Split(' ') : new string[0];
                string path = request.Length > 1 ? request[1].Split('?')[0] : "";
                string auth = null;
                foreach (string line in lines)
                {
                    if (line.StartsWith("Authorization:", StringComparison.OrdinalIgnoreCase)) auth = line.Substring(14).Trim();
                }
                if (request.Length < 2 || request[0] != "GET" || path != key_path) writeHttp(stream, "404 Not Found", "", "");
                else if (!credentialsMatch(auth)) writeHttp(stream, "401 Unauthorized", "WWW-Authenticate: Basic realm=\"gateway\"\r\n", "");
                else writeHttp(stream, "200 OK", "", "<projectorkey value=\"" + key + "\" />");
            }
            catch (Exception) { }
            finally { tcp.Close(); }
        }

        private bool credentialsMatch(string auth)
        {
            if (auth == null || !auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())) == user + ":" + password; }
            catch (FormatException) { return false; }
        }

        private static void writeHttp(NetworkStream stream, string status, string headers, string body)
        {
            byte[] content = Encoding.UTF8.GetBytes(body);
            string head = "HTTP/1.0 " + status + "\r\nContent-Type: text/xml\r\nContent-Length: " + content.Length
                + "\r\n" + headers + "Connection: close\r\n\r\n";
            byte[] head_bytes = Encoding.ASCII.GetBytes(head);
            stream.Write(head_bytes, 0, head_bytes.Length);
            stream.Write(content, 0, content.Length);
        }

        // ---------------------------------------------------------------- XML socket
        private void acceptXml()
        {
            while (true)
            {
                Client c = new Client();
                try { c.tcp = xml_listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                c.tcp.SendTimeout = 5000;
                Interlocked.Increment(ref connections);
                lock (state_lock) clients.Add(c);
                startThread(() => readClient(c));
                if (keepalive_secs > 0) sendKeepAlive(c);
            }
        }

        private void readClient(Client c)
        {
            MemoryStream pending = new MemoryStream();
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = c.tcp.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (buffer[i] != 0) { pending.WriteByte(buffer[i]); continue; }
                        string message = Encoding.UTF8.GetString(pending.ToArray()).Trim();
                        pending.SetLength(0);
                        if (message.Length > 0) handleMessage(c, message);
                    }
                }
            }
            catch (Exception) { }
            drop(c);
        }

        private void drop(Client c)
        {
            lock (state_lock) clients.Remove(c);
            c.tcp.Close();
        }

        private void send(Client c, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text + "\0");
            bool failed = false;
            lock (c.write_lock)
            {
                try { c.tcp.GetStream().Write(bytes, 0, bytes.Length); }
                catch (Exception) { failed = true; }
            }
            if (failed) drop(c);
        }

        private void broadcast(string text)
        {
            Client[] all;
            lock (state_lock) all = clients.ToArray();
            foreach (Client c in all)
            {
                if (c.authenticated) send(c, text);
            }
        }

        private void keepAliveTick()
        {
            Client[] all;
            lock (state_lock) all = clients.ToArray();
            foreach (Client c in all) sendKeepAlive(c);
        }

        private void sendKeepAlive(Client c)
        {
            string ka = "<ka cbus_connected=\"1\" cni_transparent=\"0\" version=\"1.0\"";
            lock (c.write_lock)
            {
                string now = DateTime.Now.ToString("HH:mm", CultureInfo.InvariantCulture);
                if (c.last_minute != now) ka += " cbustimechanged=\"" + now + "\"";
                c.last_minute = now;
            }
            send(c, ka + " />");
        }

        // ---------------------------------------------------------------- messages
        private void handleMessage(Client c, string message)
        {
            lock (state_lock) messages.Add(message);
            Console.WriteLine("[gateway] " + message);
            Console.Out.Flush();
            try
            {
                Match name = Regex.Match(message, @"^<\s*([\w:.\-]+)");
                Attrs a = new Attrs();
                foreach (Match m in Regex.Matches(message, @"([\w:.\-]+)\s*=\s*""([^""]*)"""))
                {
                    a.Add(new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)));
                }
                if (name.Groups[1].Value == "cbus_auth_cmd")
                {
                    if (get(a, "value") == key) c.authenticated = true;
                }
                else if (!c.authenticated) { }
                else if (name.Groups[1].Value == "project-file-request")
                {
                    send(c, "<project-file>" + File.ReadAllText(project_file) + "</project-file>");
                }
                else if (name.Groups[1].Value == "cbus_cmd")
                {
                    lock (state_lock) handleCommand(c, a);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[gateway] cannot serve that message: " + e.Message);
            }
        }

        private void handleCommand(Client c, Attrs a)
        {
            string command = get(a, "command") ?? "";
            int app;
            if (!number(get(a, "app"), out app)) return;
            set(a, "app", hex(app));
            if (command == "cbusSetLevel")
            {
                string[] addresses = (get(a, "addresses") ?? "").Split(',');
                string[] values = (get(a, "levels") ?? "").Split(',');
                for (int i = 0; i < addresses.Length && i < values.Length; i++)
                {
                    int ga, level;
                    if (number(addresses[i], out ga) && number(values[i], out level)) storeLevel(app, ga, level);
                }
                broadcast(response(a));
            }
            else if (command == "cbusPulse") pulse(app, a);
            else if (command == "cbusGetLevel") send(c, getLevels(app));
            else if (command == "cbusSetZoneGroup") storeZone(zone_groups, a);
            else if (command == "cbusSetHVACMode") storeZone(hvac_modes, a);
            else if (command == "cbusAirConRefresh") refreshAirCon(c, a);
            else if (command.StartsWith("cbusSetUserSystemIO"))
            {
                system_io[command.Substring(19) + "/" + get(a, "sio_index")] = get(a, "value") ?? "0";
                broadcast(response(a));
            }
            else if (command.StartsWith("cbusGetUserSystemIO"))
            {
                string value;
                if (!system_io.TryGetValue(command.Substring(19) + "/" + get(a, "sio_index"), out value)) value = "0";
                send(c, response(attrs("app", hex(app), "command", command, "sio_index", get(a, "sio_index"),
                    "numparams", get(a, "numparams"), "value", value)));
            }
            else if (!command.Contains("Get") && !command.Contains("Refresh")) broadcast(response(a));
        }

        private void storeLevel(int app, int ga, int level)
        {
            string pulse_key = app + "/" + ga;
            Timer pending;
            if (pulses.TryGetValue(pulse_key, out pending))
            {
                pending.Dispose();
                pulses.Remove(pulse_key);
            }
            if (!levels.ContainsKey(app)) levels[app] = new SortedDictionary<int, int>();
            levels[app][ga] = level;
        }

        private void pulse(int app, Attrs a)
        {
            string network = get(a, "network") ?? "0", ga_text = get(a, "ga");
            string level_text = get(a, "level"), return_text = get(a, "returnlevel") ?? "0";
            int ga, level, return_level, duration;
            if (!number(ga_text, out ga) || !number(level_text, out level)) return;
            storeLevel(app, ga, level);
            broadcast(setLevelResponse(app, network, ga_text, level_text, get(a, "ramprate") ?? "0"));
            if (!number(return_text, out return_level) || !number(get(a, "duration"), out duration)) return;
            string pulse_key = app + "/" + ga;
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (state_lock)
                {
                    Timer current;
                    if (!pulses.TryGetValue(pulse_key, out current) || current != timer) return;
                    storeLevel(app, ga, return_level);
                    broadcast(setLevelResponse(app, network, ga_text, return_text, "0"));
                }
            }, null, Timeout.Infinite, Timeout.Infinite);
            pulses[pulse_key] = timer;
            timer.Change(Math.Max(0, duration) * 1000, Timeout.Infinite);
        }

        private static string setLevelResponse(int app, string network, string ga, string level, string ramp)
        {
            return response(attrs("app", hex(app), "command", "cbusSetLevel", "network", network,
                "numaddresses", "1", "addresses", ga, "levels", level, "ramps", ramp));
        }

        private string getLevels(int app)
        {
            List<string> addresses = new List<string>(), values = new List<string>();
            SortedDictionary<int, int> stored;
            if (levels.TryGetValue(app, out stored))
            {
                foreach (KeyValuePair<int, int> entry in stored)
                {
                    addresses.Add(entry.Key.ToString(CultureInfo.InvariantCulture));
                    values.Add(entry.Value.ToString(CultureInfo.InvariantCulture));
                }
            }
            return response(attrs("app", hex(app), "command", "cbusGetLevel", "numaddresses", addresses.Count.ToString(),
                "addresses", string.Join(",", addresses), "levels", string.Join(",", values)));
        }

        private void storeZone(Dictionary<string, Attrs> store, Attrs a)
        {
            int zone_group;
            if (number(get(a, "zone_group"), out zone_group)) set(a, "zone_group", zone_group.ToString(CultureInfo.InvariantCulture));
            store[zoneKey(get(a, "network"), get(a, "zone_group"))] = a;
            broadcast(response(a));
        }

        private void refreshAirCon(Client c, Attrs a)
        {
            foreach (string address in (get(a, "addresses") ?? "").Split(','))
            {
                int zone_group;
                if (!number(address, out zone_group)) continue;
                string zone_key = zoneKey(get(a, "network"), zone_group.ToString(CultureInfo.InvariantCulture));
                Attrs stored;
                if (zone_groups.TryGetValue(zone_key, out stored)) send(c, response(stored));
                if (!hvac_modes.TryGetValue(zone_key, out stored)) continue;
                send(c, response(stored));
                send(c, response(attrs("app", "0xac", "command", "cbusZoneTemperature", "network", get(stored, "network"),
                    "zone_group", get(stored, "zone_group"), "zone_list", get(stored, "zone_list"), "temp", get(stored, "temp"))));
            }
        }

        private static string zoneKey(string network, string zone_group)
        {
            int n;
            return (number(network, out n) ? n.ToString(CultureInfo.InvariantCulture) : network) + "/" + zone_group;
        }

        // ---------------------------------------------------------------- helpers
        private static bool number(string text, out int value)
        {
            value = 0;
            if (text == null) return false;
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return int.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private static string hex(int value)
        {
            return "0x" + Convert.ToString(value, 16);
        }

        private static string get(Attrs a, string name)
        {
            foreach (KeyValuePair<string, string> pair in a)
            {
                if (pair.Key == name) return pair.Value;
            }
            return null;
        }

        private static void set(Attrs a, string name, string value)
        {
            int index = a.FindIndex(pair => pair.Key == name);
            if (index >= 0) a[index] = new KeyValuePair<string, string>(name, value);
            else a.Add(new KeyValuePair<string, string>(name, value));
        }

        private static Attrs attrs(params string[] names_and_values)
        {
            Attrs a = new Attrs();
            for (int i = 0; i + 1 < names_and_values.Length; i += 2) set(a, names_and_values[i], names_and_values[i + 1] ?? "");
            return a;
        }

        private static string response(Attrs a)
        {
            StringBuilder text = new StringBuilder("<cbus_resp");
            foreach (KeyValuePair<string, string> pair in a)
            {
                text.Append(' ').Append(pair.Key).Append("=\"").Append(SecurityElement.Escape(pair.Value)).Append('"');
            }
            return text.Append(" />").ToString();
        }
    }
}
