/*
 * Entity parser for HVAC zone groups: parseEntity passes the XML text to the inherited getNode,
 * looking up the nodes named HVACZoneGroups.
 */
using Microsoft.MediaCenter.UI;
using SoldeRa.Widget;
using SoldeRa.Markup;

namespace SoldeRa.Config.XMLReader.EntityParser
{
    public class ParserHVAC : AbstractEntityParser
    {
        public ParserHVAC(WidgetList widget_list, AddInConfig config, CategoryItem locations, CategoryItem function_groups) : base(widget_list,config,locations,function_groups)
        {
        }

        public override void parseEntity(string xml_data)
        {
            getNode("HVACZoneGroups", xml_data);
        }
    }
}
