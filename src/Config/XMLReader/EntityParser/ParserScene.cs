/*
 * Entity parser for scenes: parseEntity passes the XML text to getNode, inherited from
 * AbstractEntityParser, looking up the nodes named Scene in that text.
 */
using Microsoft.MediaCenter.UI;
using SoldeRa.Widget;
using SoldeRa.Markup;

namespace SoldeRa.Config.XMLReader.EntityParser
{
    public class ParserScene : AbstractEntityParser
    {
          public ParserScene(WidgetList widget_list, AddInConfig config, CategoryItem locations, CategoryItem function_groups) : base(widget_list,config,locations,function_groups)
          {
          }
          public override void parseEntity(string xml_data)
          {
              getNode("Scene", xml_data);
          }
    }
}
