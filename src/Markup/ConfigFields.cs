using System;
using Microsoft.MediaCenter.UI;
using SoldeRa.Utilities;

namespace SoldeRa.Markup
{
    /// <summary>
    /// IP address field: valid as four numbers 0..255 joined by dots.
    /// </summary>
    public class ConfigIPField : ConfigTextField
    {
        //constructor
        public ConfigIPField(String description)
            : base(description, "", 15)
        {
        }

        //getter and setter --- for ui binding ---//
        public String IPAddress
        {
            get { return FieldData; }
            set
            {
                FieldData = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("IPAddress");
                });
            }
        }

        //---- validation ---//
        public override String validate()
        {
            String[] parts = (data == null) ? new String[0] : data.Split('.');
            Boolean valid = parts.Length == 4;
            for (int loop = 0; valid && loop < parts.Length; ++loop)
            {
                // Each part is one to three digits, at most 255.
                valid = NumberUtilities.validateInteger(parts[loop], 3) == parts[loop] && Int32.Parse(parts[loop]) <= 255;
            }
            if (valid)
            {
                return "";
            }
            return "Field '" + Description + "' is not a valid IP address.";
        }
    }

    /// <summary>
    /// Numeric field: the text keeps only a whole number, valid within min..max.
    /// </summary>
    public class ConfigNumericField : ConfigTextField
    {
        private Int32 min_value;
        private Int32 max_value;

        //constructor
        public ConfigNumericField(String description, String unit_label, Int32 min_value, Int32 max_value, Int32 limit_char)
            : base(description, unit_label, limit_char)
        {
            this.min_value = min_value;
            this.max_value = max_value;
        }

        // Text that is not a whole number of at most limit_char digits becomes "0".
        protected override void setFieldData(String data)
        {
            this.data = getNumeric(data);
        }

        //---- validation ---//
        public override String validate()
        {
            Int32 number;
            if (Int32.TryParse(data, out number) && number >= min_value && number <= max_value)
            {
                return "";
            }
            return "Field '" + Description + "' must be between '" + min_value + "' and '" + max_value + "'.";
        }
    }

    /// <summary>
    /// Yes or no field; always valid.
    /// </summary>
    public class ConfigBooleanField : ConfigField
    {
        private Boolean data;

        //constructor
        public ConfigBooleanField(String description)
            : base()
        {
            this.Description = description;
        }

        //getter and setter --- for ui binding ---//
        public Boolean FieldData
        {
            get { return this.data; }
            set
            {
                this.data = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("FieldData");
                });
            }
        }

        public override String validate()
        {
            return "";
        }
    }
}
