namespace SoldeRa.Config.XMLReader.EntityParser
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using SoldeRa.Markup;
    using SoldeRa.Config;

    /// <summary>
    /// Base of the parsers that read one kind of entity out of the project text into the widgets
    /// and menus. The text is read as it is: entities in names are left for the parser to decode.
    /// </summary>
    public abstract class AbstractEntityParser
    {
        protected WidgetList widget_list;
        protected AddInConfig config;
        protected CategoryItem locations;
        protected CategoryItem function_groups;

        public AbstractEntityParser(WidgetList widget_list, AddInConfig config, CategoryItem locations, CategoryItem function_groups)
        {
            this.widget_list = widget_list;
            this.config = config;
            this.locations = locations;
            this.function_groups = function_groups;
        }

        public abstract void parseEntity(string xml_data);

        /// <summary>
        /// The text of each element named exactly name, from its start tag to its end: "/&gt;"
        /// or the next "&lt;/name&gt;". "Location" does not find "Locations".
        /// </summary>
        public List<string> getNode(string name, string xml_data)
        {
            List<string> nodes = new List<string>();
            string escaped_name = Regex.Escape(name);
            Regex regex = new Regex("<" + escaped_name + "(?:\\s[^>]*?)?(?:/>|>.*?</" + escaped_name + "\\s*>)", RegexOptions.Singleline);
            foreach (Match match in regex.Matches(xml_data))
            {
                nodes.Add(match.Value);
            }
            return nodes;
        }

        /// <summary>
        /// The raw value of attribute in the start tag of node; "" when missing.
        /// </summary>
        public string getAttributeValue(string node, string attribute)
        {
            int idx_end = node.IndexOf('>');
            string start_tag = (idx_end >= 0) ? node.Substring(0, idx_end) : node;
            Match match = Regex.Match(start_tag, "\\s" + Regex.Escape(attribute) + "\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)')");
            if (!match.Success)
            {
                return "";
            }
            return match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
        }
    }
}
