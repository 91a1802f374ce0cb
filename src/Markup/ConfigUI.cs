/*
 * Builds the settings screen for the add-in: a model holding one editable field object per setting
 * in an AddInConfig, plus Reset and Save buttons bound to it. The fields start from the config
 * through reset(), and the UI edits them through the getters. On Save, every field in list_field
 * is validated, and only an empty error string lets the values be parsed back into the config and
 * written with writeConfig(). ConfigTextField keeps the raw text and leaves validation to
 * subclasses such as ConfigPasswordField. ButtonItem turns a Command's Invoked event into a
 * virtual clicked() override.
 */
using System;
using System.Collections.Generic;

using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using SoldeRa.Config;

namespace SoldeRa.Markup
{
    /// <summary>
    /// concrete implementation of config
    /// </summary>
    public class ConfigUI : ModelItem
    {
        /// <summary>
        /// Created in the constructor with a back-reference to this model, so pressing it calls
        /// reset() or save() on this instance.
        /// </summary>
        private ButtonReset button_reset;
        private ButtonSave button_save;

        //config object
        private AddInConfig config = new AddInConfig();

        //list of items
        private List<ConfigField> list_field = new List<ConfigField>();

        //item's fields
        private ConfigIPField pg_ipaddr = new ConfigIPField("IP Address");
        /// <summary>
        /// Uses the three-argument ConfigTextField constructor, so min_char stays 0 and this field
        /// has a 30-character limit.
        /// </summary>
        private ConfigTextField pg_username = new ConfigTextField("User Name", "", 30);
        /// <summary>
        /// Minimum 4 and limit 63 characters, masked; ConfigPasswordField.validate enforces the
        /// minimum and the banned characters.
        /// </summary>
        private ConfigPasswordField pg_password = new ConfigPasswordField("Password", "", 4, 63, true);
        private ConfigNumericField pg_xml_port = new ConfigNumericField("Command Port", "", 0, 65535, 5);
        private ConfigNumericField pg_xml_timeout_secs = new ConfigNumericField("Keep Alive Timeout", "secs", 0, 60, 3);
        private ConfigNumericField pg_xml_reconnect_tries = new ConfigNumericField("Maximum Tries", "tries", 0, 60, 3);
        private ConfigBooleanField read_remote_project = new ConfigBooleanField("Read Project Remotely");
        private ConfigNumericField hvac_increment_interval_secs = new ConfigNumericField("HVAC New Level Interval", "secs", 1, 10, 3);
        private ConfigNumericField mra_increment_interval_secs = new ConfigNumericField("MRA New Level Interval", "secs", 1, 10, 3);
        private ConfigNumericField mra_increment_step_percent = new ConfigNumericField("MRA New Level Step", "%", 1, 100, 3);
        private ConfigNumericField dimmer_increment_step_percent = new ConfigNumericField("Dimmer Increment Step", "%", 1, 100, 3);

        //constructor
        public ConfigUI()
            : base()
        {
            // Same setup as the parameterless constructor, but it keeps the default AddInConfig
            // created in the field initializer.
            button_reset = new ButtonReset(this, "Reset");
            button_save = new ButtonSave(this, "Save");
            // Only fields added to list_field are checked by validate(), so a new setting field
            // must also be added here and in the other constructor.
            list_field.Add(pg_ipaddr);
            list_field.Add(pg_username);
            list_field.Add(pg_password);
            list_field.Add(pg_xml_port);
            list_field.Add(pg_xml_timeout_secs);
            list_field.Add(pg_xml_reconnect_tries);
            list_field.Add(read_remote_project);
            list_field.Add(hvac_increment_interval_secs);
            list_field.Add(mra_increment_interval_secs);
            list_field.Add(mra_increment_step_percent);
            list_field.Add(dimmer_increment_step_percent);
        }

        //contructor
        public ConfigUI(AddInConfig config)
            : base()
        {
            // Replaces the AddInConfig built by the field initializer, so reset(), isChanges() and
            // save() all act on the caller's instance.
            this.config = config;
            button_reset = new ButtonReset(this, "Reset");
            button_save = new ButtonSave(this, "Save");
            list_field.Add(pg_ipaddr);
            list_field.Add(pg_username);
            list_field.Add(pg_password);
            list_field.Add(pg_xml_port);
            list_field.Add(pg_xml_timeout_secs);
            list_field.Add(pg_xml_reconnect_tries);
            list_field.Add(read_remote_project);
            list_field.Add(hvac_increment_interval_secs);
            list_field.Add(mra_increment_interval_secs);
            list_field.Add(mra_increment_step_percent);
            list_field.Add(dimmer_increment_step_percent);
        }

        //--- protected functions ---//

        //validate the fields
        private String validate()
        {
            // Starts empty, and an empty result means every field passed.
            String error = "";
            for (int loop = 0; loop < list_field.Count; ++loop)
            {
                // Each field returns "" when valid or a message when not; non-empty messages are
                // appended with a leading newline, so two failures A and B give "\nA\nB".
                String str_error = list_field[loop].validate();
                if (str_error.Length > 0)
                {
                    error = error + "\n" + str_error;
                }
            }
            return error;
        }

        /// <summary>
        /// Read the config file from external file 
        /// </summary>
        public void readConfig()
        {
            // The file is read first so that reset() then copies the freshly loaded values into
            // the on-screen fields.
            config.readConfigFile();
            reset();
        }

        //save changes
        public void saveChanges()
        {
            // The prompt appears only when some field differs from the config, so leaving an
            // untouched screen closes it without asking.
            if (isChanges())
            {
                // A Yes/No dialog with a 10-second timeout; any result other than Yes, including a
                // timeout, skips saving.
                DialogResult result = AddInHost.Current.MediaCenterEnvironment.Dialog("Save Changes?", "Configuration", DialogButtons.Yes | DialogButtons.No, 10, true);
                if (result == DialogResult.Yes)
                {
                    save();
                }
            }
            // Reached whatever the dialog result, and also when nothing changed.
            LaunchConfig.s_host.ApplicationContext.CloseApplication();
        }

        //convert str text field to nbr
        private Int32 strToNbr(String value)
        {
            // Any parse failure returns -1, so isChanges treats text such as "abc" as differing
            // from every stored value except -1.
            try
            {
                return Int32.Parse(value);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        //changes in text?
        private Boolean isChanges()
        {
            // Returns at the first setting whose on-screen value differs from the config; numeric
            // fields are parsed first, so "08080" and 8080 compare as equal.
            if (this.config.pg_ipaddr != pg_ipaddr.IPAddress) { return true; }
            if (this.config.pg_username != pg_username.FieldData) { return true; }
            if (this.config.pg_password != pg_password.FieldData) { return true; }
            if (this.config.pg_xml_port != strToNbr(pg_xml_port.FieldData)) { return true; }
            if (this.config.pg_xml_timeout_secs != strToNbr(pg_xml_timeout_secs.FieldData)) { return true; }
            if (this.config.pg_xml_reconnect_tries != strToNbr(pg_xml_reconnect_tries.FieldData)) { return true; }
            if (this.config.read_remote_project != read_remote_project.FieldData) { return true; }
            if (this.config.hvac_increment_interval_secs != strToNbr(hvac_increment_interval_secs.FieldData)) { return true; }
            if (this.config.mra_increment_interval_secs != strToNbr(mra_increment_interval_secs.FieldData)) { return true; }
            if (this.config.mra_increment_step_percent != strToNbr(mra_increment_step_percent.FieldData)) { return true; }
            if (this.config.dimmer_increment_step_percent != strToNbr(dimmer_increment_step_percent.FieldData)) { return true; }
            return false;
        }

        //reset the fields
        public void reset()
        {
            // Overwrites every field from the config and discards unsaved edits; numbers are
            // turned into text by string concatenation, so 8080 becomes "8080".
            pg_ipaddr.IPAddress = config.pg_ipaddr;
            pg_username.FieldData = config.pg_username;
            pg_password.FieldData = config.pg_password;
            pg_xml_port.FieldData = "" + config.pg_xml_port;
            pg_xml_timeout_secs.FieldData = "" + config.pg_xml_timeout_secs;
            pg_xml_reconnect_tries.FieldData = "" + config.pg_xml_reconnect_tries;
            read_remote_project.FieldData = config.read_remote_project;
            hvac_increment_interval_secs.FieldData = "" + config.hvac_increment_interval_secs;
            mra_increment_interval_secs.FieldData = "" + config.mra_increment_interval_secs;
            mra_increment_step_percent.FieldData = "" + config.mra_increment_step_percent;
            dimmer_increment_step_percent.FieldData = "" + config.dimmer_increment_step_percent;
        }

        //save the config
        public void save()
        {
            // Validation runs before anything is copied, so a rejected save leaves the config
            // object unchanged.
            String str_error = validate();

            //check if data is valid
            if (str_error.Length > 0)
            {
                // Shows each collected message on its own line after "Error:", with only an OK
                // button.
                AddInHost.Current.MediaCenterEnvironment.Dialog("Error:" + str_error, "Configuration Error", DialogButtons.Ok, 0, true);
                return;//stop operation
            }

            //save config
            this.config.pg_ipaddr = pg_ipaddr.IPAddress;
            // Unlike isChanges, these lines call Int32.Parse directly, which throws on non-integer
            // text instead of mapping it to -1.
            this.config.pg_username = pg_username.FieldData;
            this.config.pg_password = pg_password.FieldData;
            this.config.pg_xml_port = Int32.Parse(pg_xml_port.FieldData);
            this.config.pg_xml_timeout_secs = Int32.Parse(pg_xml_timeout_secs.FieldData);
            this.config.pg_xml_reconnect_tries = Int32.Parse(pg_xml_reconnect_tries.FieldData);
            this.config.read_remote_project = read_remote_project.FieldData;
            this.config.hvac_increment_interval_secs = Int32.Parse(hvac_increment_interval_secs.FieldData);
            this.config.mra_increment_interval_secs = Int32.Parse(mra_increment_interval_secs.FieldData);
            this.config.mra_increment_step_percent = Int32.Parse(mra_increment_step_percent.FieldData);
            this.config.dimmer_increment_step_percent = Int32.Parse(dimmer_increment_step_percent.FieldData);
            // Written only after every field has been assigned, so the file receives one complete
            // set of values.
            this.config.writeConfig();

            //close
            LaunchConfig.s_host.ApplicationContext.CloseApplication();
        }

        /// <summary>
        /// --- getter ui binding ---//
        /// Redirect remote input page for configandtest
        /// </summary>
        /// <param name="text_field"></param>
        public void gotoRemoteInputPage(ConfigTextField text_field)
        {
            // The target page reads the model and the field being edited from these two keys, so
            // the key names must match what that page expects.
            Dictionary<String, Object> param = new Dictionary<String, Object>();
            param.Add("ConfigUI", this);
            param.Add("ConfigTextField", text_field);
            // Navigates within the shared session held in LaunchConfig.s_session to the
            // remote-input markup resource.
            LaunchConfig.s_session.GoToPage("resx://SoldeRa/SoldeRa.Resources/ConfigRemoteInput", param);
        }

        /// <summary>
        /// Has ran once?
        /// </summary>
        /// <param name="hasrun"></param>
        public void hasRunOnce(Boolean hasrun)
        {
            // Passes straight through to the config; the HasRunOnce getter reads the static
            // AddInConfig.runonce, so the value is shared by all instances.
            config.hasRunOnce(hasrun);
        }

        //--- getter ---//
        public Boolean HasRunOnce { get { return AddInConfig.runonce; } }

        //--- getter ---//
        public String VersionNo { get { return AddInConfig.version_no; } }

        //--- getter ui binding ---//
        public ButtonReset ButtonResetItem { get { return button_reset; } }

        //--- getter ui binding ---//
        public ButtonSave ButtonSaveItem { get { return button_save; } }

        //--- getter ui binding ---//
        public ConfigIPField PGIPAddr { get { return pg_ipaddr; } }
        
        //--- getter ui binding ---//
        public ConfigTextField PGUsername { get { return pg_username; } }
        
        //--- getter ui binding ---//
        public ConfigTextField PGPassword { get { return pg_password; } }
        
        //--- getter ui binding ---//
        public ConfigTextField PGXMLPort { get { return pg_xml_port; } }
        
        //--- getter ui binding ---//
        public ConfigTextField PGXMLTimeout { get { return pg_xml_timeout_secs; } }
        
        //--- getter ui binding ---//
        public ConfigTextField PGXMLReconnectTry { get { return pg_xml_reconnect_tries; } }
        
        //--- getter ui binding ---//
        public ConfigBooleanField ReadRemoteProject { get { return read_remote_project; } }
        
        //--- getter ui binding ---//
        public ConfigTextField HVACIncrementInterval { get { return hvac_increment_interval_secs; } }
        
        //--- getter ui binding ---//
        public ConfigTextField MRAIncrementInterval { get { return mra_increment_interval_secs; } }
        
        //--- getter ui binding ---//
        public ConfigTextField MRAIncrementStep { get { return mra_increment_step_percent; } }
        
        //--- getter ui binding ---//
        public ConfigTextField DimmerIncrementStep { get { return dimmer_increment_step_percent; } }
    }

    /// <summary>
    /// feature buttons class
    /// </summary>
    public class ButtonItem : Command
    {
        //constructor
        public ButtonItem(String description)
            : base()
        {
            // Description is the text the bound button shows.
            this.Description = description;
            // Invoking the Command runs the virtual clicked(), so subclasses only override
            // clicked() to add behaviour; the base version does nothing.
            Invoked += delegate(object sender, EventArgs args)
            {
                clicked();
            };
        }

        //when button is clicked
        protected virtual void clicked()
        {
        }
    }

    //button that reset the field values
    public class ButtonReset : ButtonItem
    {
        /// <summary>
        /// The model whose reset() this button drives.
        /// </summary>
        private ConfigUI config_ui;

        //constructor
        public ButtonReset(ConfigUI config_ui, String description)
            : base(description)
        {
            this.config_ui = config_ui;
        }

        //when button is clicked
        protected override void clicked()
        {
            // Restores the fields from the in-memory config without rereading the file.
            config_ui.reset();
        }
    }

    //button that save the field values
    public class ButtonSave : ButtonItem
    {
        /// <summary>
        /// The model whose save() this button drives.
        /// </summary>
        private ConfigUI config_ui;

        //constructor
        public ButtonSave(ConfigUI config_ui, String description)
            : base(description)
        {
            this.config_ui = config_ui;
        }

        //when button is clicked
        protected override void clicked()
        {
            // On success, save() writes the config and closes the application; on a validation
            // error it only shows the error dialog.
            config_ui.save();
        }
    }

    /// <summary>
    /// Field configuration items
    /// </summary>
    public abstract class ConfigField : ModelItem
    {
        //abstract function in validate the field's values
        public abstract String validate();
    }

    /// <summary>
    /// Text field class
    /// </summary>
    public class ConfigTextField : ConfigField
    {
        //data in text field
        protected String data;
        
        //unit label
        private String unit_label;

        //password masked?
        private Boolean is_password_masked;

        //keep a record of min char allowed
        protected Int32 min_char;

        //keep a record of limit_char
        private Int32 limit_char = 5;

        //constructor
        public ConfigTextField(String description, String unit_label, Int32 limit_char)
            : base()
        {
            // limit_char replaces its default of 5, and min_char stays 0, which the password check
            // treats as no minimum.
            this.Description = description;
            this.unit_label = unit_label;
            this.limit_char = limit_char;
        }

        //constructor
        public ConfigTextField(String description, String unit_label, Int32 min_char, Int32 limit_char)
            : base()
        {
            // This overload also sets a minimum length; masking stays false.
            this.Description = description;
            this.unit_label = unit_label;
            this.min_char = min_char;
            this.limit_char = limit_char;
        }

        //constructor
        public ConfigTextField(String description, String unit_label, Int32 limit_char, Boolean is_password_masked)
            : base()
        {
            // Masked variant with no minimum length.
            this.Description = description;
            this.unit_label = unit_label;
            this.limit_char = limit_char;
            this.is_password_masked = is_password_masked;
        }

        //constructor
        public ConfigTextField(String description, String unit_label, Int32 min_char, Int32 limit_char, Boolean is_password_masked)
            : base()
        {
            // Sets every option; ConfigPasswordField uses this overload.
            this.Description = description;
            this.unit_label = unit_label;
            this.min_char = min_char;
            this.limit_char = limit_char;
            this.is_password_masked = is_password_masked;
        }

        //is password masked?
        public Boolean IsPasswordMasked { get { return is_password_masked; } }

        //getter and setter --- for ui binding ---//
        public String FieldData
        {
            // Returns the raw text as stored by setFieldData, which can be null before any value
            // is set.
            get
            {
                return this.data;
            }
            set
            {
                // The value is stored through the virtual setFieldData first, so a subclass can
                // change it before the change notification is queued.
                setFieldData(value);
                // The notification is deferred through Application.DeferredInvoke instead of being
                // raised inline in the setter.
                Application.DeferredInvoke(delegate(object sender) {
                    this.FirePropertyChanged("FieldData");
                });
            }
        }

        /// <summary>
        /// The unit suffix shown next to the field, for example "secs" or "%".
        /// </summary>
        public String UnitLabel
        {
            get
            {
                return this.unit_label;
            }
            set
            {
                this.unit_label = value;
                // Notified through Application.DeferredInvoke, the same way as FieldData.
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("UnitLabel");
                });
            }
        }

        //only number allowed else return 0
        public String getNumeric(String str_data)
        {
            // The result comes from NumberUtilities.validateInteger, which receives this field's
            // character limit.
            return SoldeRa.Utilities.NumberUtilities.validateInteger(str_data, limit_char);
        }

        //truncate the str at the end of index
        public String getLastString(String str_data, int length)
        {
            // Keeps the last length characters, so "123456" with length 5 gives "23456"; a string
            // no longer than length is returned unchanged.
            String truncate_str = str_data;
            if (str_data.Length - length > 0)
            {
                truncate_str = str_data.Substring(str_data.Length - length, length);
            }
            return truncate_str;
        }

        /// <summary>
        /// This function to be implemented for specific type
        /// </summary>
        /// <param name="data"></param>
        protected virtual void setFieldData(String data)
        {
            // Base behaviour stores the text as given; subclasses override this to store a
            // different value.
            this.data = data;
        }

        //validate only before and after writing / quitting the xml --- implement overriding ---//
        public override String validate()
        {
            // The base field always passes; only overriding subclasses can report an error.
            return "";
        }

        //getter -- for limit char
        public Int32 LimitChar { get { return this.limit_char; } }
    }

    /// <summary>
    /// Password field class
    /// </summary>
    public class ConfigPasswordField : ConfigTextField
    {
        //invalid char
        private String invalidchar = "'\"\\<>& ";

        //constructor
        public ConfigPasswordField(String description, String unit_label, int min_char, int limit_char, Boolean is_password_masked)
            : base(description, unit_label, min_char, limit_char, is_password_masked)
        {
        }

        //---- validation ---//
        public override String validate()
        {
            // An empty string means valid, and at most one message is returned.
            String msg = "";

            //empty?
            if (data != null && data.Length > 0)
            {
                //invalid length?
                if (this.min_char > 0 && data.Length < this.min_char)
                {
                    // When the value is too short, the invalid-character scan is skipped, so "ab&"
                    // with a minimum of 4 reports only the length problem.
                    msg = "Field '" + Description + "' require minimum '" + this.min_char + "' characters.";
                }
                else
                {
                    //invalid data?
                    for (int loop = 0; loop < invalidchar.Length; ++loop)
                    {
                        // Stops at the first banned character found; the message lists the whole
                        // banned set rather than the character that matched.
                        if (data.IndexOf(invalidchar[loop]) >= 0)
                        {
                            msg = "Field '" + Description + "' contains one or more invalid char " + invalidchar + ".";
                            break;
                        }
                    }
                }
            }
            else
            {
                // Both null and "" count as empty, so a password can never be left blank.
                msg = "Field '" + Description + "' is empty.";
            }

            // Always a single message without a leading newline; ConfigUI.validate adds the
            // separators.
            return msg;
        }
    }//--- end ---//
}
