/*
 * Holds the add-in's settings in two layers. The first is static paths, file names and version,
 * which the constructor overwrites from the HKLM registry key when that key exists. The second is
 * per-instance connection and increment settings that start at coded defaults and are replaced by
 * readConfigFile from an XML file under install_path. readConfigFile creates that file through
 * writeConfig when it is missing, then hands its text to parseXML, which reads each known
 * element's value attribute through getValue. Because the file path is built from the static
 * install_path, the registry read in the constructor has to happen before readConfigFile; errors
 * are reported in Media Center dialogs rather than thrown, and getProjectorKey pulls one quoted
 * value out of an HTTP response with getPropValue.
 */
namespace SoldeRa.Config
{
    using SoldeRa.Utilities;
    using Microsoft.MediaCenter;
    using Microsoft.MediaCenter.Hosting;
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Xml;
    
    public class AddInConfig
    {
        /// <summary>
        /// Static fields are shared by every instance and read by other classes; readRegistry
        /// replaces install_path, version_no and runonce whenever the registry holds a value for
        /// them, so each new AddInConfig rereads and overwrites them.
        /// </summary>
        public static string version_cdc = "3.7.0";
        public static string version_no = "1.3.3";
        public static string registry_path = @"SOFTWARE\Wiser Home Control";
        /// <summary>
        /// File paths are formed as install_path plus file name with no separator added, so this
        /// value, and any InstallDir read from the registry in its place, needs its trailing
        /// backslash.
        /// </summary>
        public static string install_path = @"C:\lorsalix\mce\";
        /// <summary>
        /// Stays true when the registry key or its RunOnce value is missing, empty or not parseable
        /// as a boolean.
        /// </summary>
        public static bool runonce = true;
        public static string file_project = "project.xml";
        public static string file_ctd = "pgtest.ctd";
        public static string file_config = "lorsalix-addin.xml";
        public static string file_knownissues = "knownissues.txt";
        public static string file_socketdata = "socket-data.log";

        /// <summary>
        /// Coded defaults that stay in effect for any element the config file lacks or whose value
        /// fails to convert; they are also what writeConfig saves when it creates the file for the
        /// first time.
        /// </summary>
        public string pg_ipaddr = "192.168.1.1";
        public string pg_username = "admin";
        public string pg_password = "admin";
        public int pg_xml_port = 8888;
        public int pg_xml_timeout_secs = 30;
        public int pg_xml_reconnect_secs = 5;
        public int pg_xml_reconnect_tries = 3;
        public bool read_remote_project = true;
        public bool show_comm_status = false;
        
        public int hvac_increment_interval_secs = 3;
        public int hvac_increment_temp_min = 10;
        public int hvac_increment_temp_max = 40;
        public int hvac_increment_fan_min = 0;
        public int hvac_increment_fan_max = 5;

        public int mra_increment_interval_secs = 3;
        public int mra_increment_step_percent = 5;

        public int dimmer_increment_step_percent = 5;


        /// <summary>
        /// Only the registry is read here; the instance fields keep their defaults until
        /// readConfigFile is called.
        /// </summary>
        public AddInConfig()
        {
            this.readRegistry();
        }

        /// <summary>
        /// Writes RunOnce as the string "true", which readRegistry later reads back with
        /// Boolean.Parse. Passing false does nothing, so RunOnce is never reset from here. Any
        /// exception, such as lacking write access to HKLM, is swallowed and the flag is then not
        /// stored.
        /// </summary>
        public void hasRunOnce(Boolean hasrun)
        {
            if (hasrun == true)
            {
                try
                {
                    // CreateSubKey opens the key, creating it first if it does not exist.
                    RegistryKey rKey = Registry.LocalMachine.CreateSubKey(registry_path);

                    rKey.SetValue("RunOnce", "true");
                    rKey.Flush();
                    rKey.Close();
                }
                catch (Exception)
                {
                }
            }
        }
        private void readRegistry()
        {
            // OpenSubKey returns null when the key is absent, and then every static default is
            // kept.
            RegistryKey rKey = Registry.LocalMachine.OpenSubKey(registry_path);

            if (rKey != null)
            {
                string runonce_txt = "";
                
                object install_dir = rKey.GetValue("InstallDir");
                object version = rKey.GetValue("Version");
                object runonce = rKey.GetValue("RunOnce");

                if (install_dir != null)
                {
                    install_path = install_dir.ToString();
                }

                if (version != null)
                {
                    version_no = version.ToString();
                }

                if (runonce != null)
                {
                    runonce_txt = runonce.ToString();
                }

                // Boolean.Parse accepts only true or false, ignoring case and surrounding white
                // space; any other text, such as "1", throws and is treated as true.
                if (runonce_txt != null && runonce_txt.Length > 0)
                {
                    try
                    {
                        AddInConfig.runonce = Boolean.Parse( runonce_txt );
                    }
                    catch (Exception)
                    {
                        AddInConfig.runonce = true;
                    }
                }
                else
                {
                    AddInConfig.runonce = true;
                }
                
                rKey.Close();
            }
        }
        
        /// <summary>
        /// Fields assigned by parseXML before a structural error stay assigned, so "Using default
        /// configurations" means defaults only for elements not yet read. Only IOException is
        /// caught here, and the dialog appears only when error_msg ends up non-empty.
        /// </summary>
        public void readConfigFile()
        {
            string error_msg = "";

            try
            {
                // A missing file is first written from the current field values; because it is a
                // new file, writeConfig shows no dialog, and the read below parses those same
                // values back.
                if (File.Exists(install_path + file_config) == false)
                {
                    this.writeConfig();
                }
                
                StreamReader reader = new StreamReader(install_path + file_config);
                string configData = reader.ReadToEnd();
                reader.Close();

                // An empty file yields a dialog and leaves every instance field at its default.
                if (configData != null && configData.Length > 0)
                {
                    error_msg = this.parseXML(configData);
                }
                else
                {
                    error_msg = "Lorsalix's Media Center config file is empty.\n";
                }

            }
            catch (IOException e)
            {
                // Any message set before the I/O failure is replaced by this one.
                error_msg = "";
                error_msg += "Error while reading Lorsalix's Media Center config file.\n";
                error_msg += "Source: " + e.Source + "\n";
                error_msg += "Message: " + e.Message + "\n";
            }
            
            if (error_msg != null && error_msg.Length > 0)
            {
                error_msg += "Using default configurations.";
                AddInHost.Current.MediaCenterEnvironment.Dialog(error_msg, "Lorsalix's Media Center Config Error", DialogButtons.Ok, 0, true);
            }
        }
        
        /// <summary>
        /// Serializes every instance setting as one element per field, each with a value attribute,
        /// under an &lt;xml&gt; root; parseXML skips the root and matches the child names. A dialog
        /// follows only when an existing file was overwritten or when neither open succeeded.
        /// </summary>
        public void writeConfig()
        {
            FileStream fs = null;
            string message = "";
            bool is_new_file = false;

            try
            {
                // CreateNew throws when the file already exists, which is how is_new_file tells a
                // first write from an overwrite.
                fs = new FileStream(install_path + file_config, FileMode.CreateNew);
                is_new_file = true;
            }
            // An existing file, or a folder that can't be written to, where the overwrite fails
            // too and the error is shown.
            catch (Exception)
            {
                try
                {   
                    // Truncate keeps the existing file but empties it before writing.
                    fs = new FileStream(install_path + file_config, FileMode.Truncate);

                }
                catch (Exception e)
                {
                    fs = null;
                    message = "Error while opening file: \n" + install_path + file_config +"\n";
                    message += "Exception: \n" + e.Message;
                }
            }

            if (fs != null)
            {
                // Numbers are written with ToString and booleans as True or False, which
                // Convert.ToInt32 and Convert.ToBoolean in parseXML read back unchanged.
                String xml_text = "<xml>\n";
                xml_text += "\t<pg_ipaddr value=\"" + pg_ipaddr + "\" />\n"; 
                // Escaped, so that a quote, ampersand or angle bracket keeps the file well-formed.
                xml_text += "\t<pg_username value=\"" + System.Security.SecurityElement.Escape(pg_username) + "\" />\n";
                xml_text += "\t<pg_password value=\"" + System.Security.SecurityElement.Escape(pg_password) + "\" />\n";
                xml_text += "\t<pg_xml_port value=\"" + pg_xml_port + "\" />\n";
                xml_text += "\t<pg_xml_timeout_secs value=\"" + pg_xml_timeout_secs + "\" />\n";
                xml_text += "\t<pg_xml_reconnect_secs value=\"" + pg_xml_reconnect_secs + "\" />\n";
                xml_text += "\t<pg_xml_reconnect_tries value=\"" + pg_xml_reconnect_tries + "\" />\n";
                xml_text += "\t<read_remote_project value=\"" + read_remote_project + "\" />\n";
                xml_text += "\t<show_comm_status value=\"" + show_comm_status + "\" />\n";
                
                xml_text += "\t<hvac_increment_interval_secs value=\"" + hvac_increment_interval_secs + "\" />\n";
                xml_text += "\t<hvac_increment_temp_min value=\"" + hvac_increment_temp_min + "\" />\n";
                xml_text += "\t<hvac_increment_temp_max value=\"" + hvac_increment_temp_max + "\" />\n";
                xml_text += "\t<hvac_increment_fan_min value=\"" + hvac_increment_fan_min + "\" />\n";
                xml_text += "\t<hvac_increment_fan_max value=\"" + hvac_increment_fan_max + "\" />\n";

                xml_text += "\t<mra_increment_interval_secs value=\"" + mra_increment_interval_secs + "\" />\n";
                xml_text += "\t<mra_increment_step_percent value=\"" + mra_increment_step_percent + "\" />\n";
                xml_text += "\t<dimmer_increment_step_percent value=\"" + dimmer_increment_step_percent + "\" />\n";
                
                xml_text += "</xml>";

                // Closing the StreamWriter also closes fs, so the later fs.Close has nothing left
                // to do.
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(xml_text);
                sw.Flush();
                sw.Close();
                fs.Close();

                // Creating the file is silent; only overwriting an existing one confirms with
                // "Configuration saved.".
                if (is_new_file == false)
                {
                    message = "Configuration saved.";
                }
            }
            
            if (message != null && message.Length > 0)
            {
                AddInHost.Current.MediaCenterEnvironment.Dialog(message, "Configuration", DialogButtons.Ok, 0, true);
            }
        }
        
        /// <summary>
        /// Requests projectorkey.xml from the host in pg_ipaddr with pg_username and pg_password,
        /// and returns the text inside the first pair of quotes after the first "value" in the
        /// response. The value is extracted whatever the response, so is_ok, which is true only for
        /// HttpRequest.Responses.Success, is what tells a caller whether to use it.
        /// </summary>
        public string getProjectorKey(out Boolean is_ok)
        {
            string ret = "";

            is_ok = false;

            HttpRequest.Responses response = HttpRequest.Responses.Unknown;

            HttpRequest http_request = new HttpRequest();

            string url = "http://" + this.pg_ipaddr + "/lorsalix/resources/projectorkey.xml";

            string key_xml_txt = http_request.requestPage(out response, url, this.pg_username, this.pg_password);

            ret = getPropValue(key_xml_txt, "value");

            if (response == HttpRequest.Responses.Success)
            {
                is_ok = true;
            }
            
            return ret;
        }

        /// <summary>
        /// Plain text search, not XML parsing: it finds the first occurrence of key anywhere in
        /// data, then the next two double quotes, and returns what lies between them. For data
        /// &lt;k value="AB12"/&gt; and key "value", idx_start is the quote before A and idx_end the
        /// one after 2, so the length (idx_end - 1) - idx_start is 4, giving AB12. Returns null
        /// when the key or either quote is not found, and "" for two adjacent quotes.
        /// </summary>
        internal static string getPropValue(string data, string key)
        {
            string ret = null;

            int idx_key = -1;
            int idx_start = -1;
            int idx_end = -1;

            idx_key = data.IndexOf(key);

            if (idx_key >= 0)
            {
                idx_start = data.IndexOf("\"", idx_key + 1);
                idx_end = data.IndexOf("\"", idx_start + 1);

                if (idx_start >= 0 && idx_end >= 0)
                {
                    ret = data.Substring(idx_start + 1, (idx_end - 1) - idx_start);
                }
            }
            return ret;
        }

        /// <summary>
        /// Streams through the XML and acts only on element nodes whose names exactly match a
        /// field, case-sensitively; unknown elements, the root included, are skipped, and a
        /// repeated element overwrites the earlier value. Each numeric or boolean conversion has
        /// its own catch, so one bad value keeps that field's previous value without stopping the
        /// rest. Malformed XML throws from Read, and the message built in the catch replaces the
        /// empty string returned on success.
        /// </summary>
        private string parseXML(string xml)
        {
            string error_msg = "";

            try
            {
                StringReader stream_reader = new StringReader(xml);
                XmlTextReader text_reader = new XmlTextReader(stream_reader);
                // With no resolver, DTDs or external entities referenced by the file are not
                // fetched.
                text_reader.XmlResolver = null;

                while (text_reader.Read())
                {
                    XmlNodeType node_type = text_reader.NodeType;

                    if (node_type == XmlNodeType.Element)
                    {
                        switch (text_reader.Name)
                        {
                            case "pg_ipaddr":
                                // String fields take getValue's result as is, so an element with
                                // no value attribute sets the field to "".
                                this.pg_ipaddr = AddInConfig.getValue(text_reader);
                                break;

                            case "pg_username":
                                this.pg_username = AddInConfig.getValue(text_reader);
                                break;

                            case "pg_password":
                                this.pg_password = AddInConfig.getValue(text_reader);
                                break;

                            case "pg_xml_port":
                                try
                                {
                                    // Convert.ToInt32 throws on "" or non-numeric text and the
                                    // field keeps its value; for example, a missing value
                                    // attribute leaves pg_xml_port at 8888.
                                    this.pg_xml_port = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;

                            case "pg_xml_timeout_secs":
                                try
                                {
                                    this.pg_xml_timeout_secs = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;

                            case "pg_xml_reconnect_secs":
                                try
                                {
                                    this.pg_xml_reconnect_secs = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;

                            case "pg_xml_reconnect_tries":
                                try
                                {
                                    this.pg_xml_reconnect_tries = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;

                            case "read_remote_project":
                                try
                                {
                                    // Convert.ToBoolean accepts True or False in any case,
                                    // matching what writeConfig writes.
                                    this.read_remote_project = Convert.ToBoolean(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;

                            case "show_comm_status":
                                try
                                {
                                    this.show_comm_status = Convert.ToBoolean(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;
                                
                            case "hvac_increment_interval_secs":
                                try
                                {
                                    this.hvac_increment_interval_secs = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;
                                
                            case "hvac_increment_temp_min":
                                try
                                {
                                    this.hvac_increment_temp_min = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;
                                
                            case "hvac_increment_temp_max":
                                try
                                {
                                    this.hvac_increment_temp_max = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;
                                
                            case "hvac_increment_fan_min":
                                try
                                {
                                    this.hvac_increment_fan_min = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;
                                
                            case "hvac_increment_fan_max":
                                try
                                {
                                    this.hvac_increment_fan_max = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;
                                
                            case "mra_increment_interval_secs":
                                try
                                {
                                    this.mra_increment_interval_secs = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;
                                
                            case "mra_increment_step_percent":
                                try
                                {
                                    this.mra_increment_step_percent = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;
                                
                            case "dimmer_increment_step_percent":
                                try
                                {
                                    this.dimmer_increment_step_percent = Convert.ToInt32(AddInConfig.getValue(text_reader));
                                }
                                catch (Exception)
                                {
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error_msg = "";
                error_msg += "Error Lorsalix's Media Center config file's structure.\n";
                error_msg += "Source: " + e.Source + "\n";
                error_msg += "Message: " + e.Message + "\n";
            }
            return error_msg;
        }
        
        /// <summary>
        /// Walks every attribute of the current element and returns the last one named value, or ""
        /// when there is none. Moving onto attributes does not disturb parseXML's loop, whose next
        /// Read continues with the node after this element.
        /// </summary>
        private static string getValue(XmlTextReader reader)
        {
            string ret = "";

            while (reader.MoveToNextAttribute())
            {
                string attr_name = reader.Name;

                switch (attr_name)
                {
                    case "value":
                        ret = reader.Value;
                        break;
                }
            }
            return ret;
        }

        

    }
}
