using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.UI;
using SoldeRa.Config;
using SoldeRa.Config.XMLReader.EntityParser;
using SoldeRa.Markup;
using SoldeRa.Widget;

namespace SoldeRa.Communication.Protocol.Handler
{
    /// <summary>
    /// Reads a project, from the gateway's project-file reply or from a local file, through the
    /// entity parsers into the location and function-group menus.
    /// </summary>
    public class ProjectProtocolHandler : AbstractProtocolHandler
    {
        private CategoryItem locations;
        private CategoryItem function_groups;
        private List<AbstractEntityParser> list_parser = new List<AbstractEntityParser>();

        public ProjectProtocolHandler(XMLSocketHandler xmlsock_handler, WidgetList widget_list, AddInConfig config, CategoryItem locations, CategoryItem function_groups)
            : base(xmlsock_handler)
        {
            this.locations = locations;
            this.function_groups = function_groups;
            // Locations come first: each function group is linked to the locations already made.
            list_parser.Add(new ParserLocation(widget_list, config, locations, function_groups));
            list_parser.Add(new ParserFunctionGroup(widget_list, config, locations, function_groups));
            list_parser.Add(new ParserHVAC(widget_list, config, locations, function_groups));
            list_parser.Add(new ParserScene(widget_list, config, locations, function_groups));
        }

        protected override bool willProcess(string data)
        {
            return data.IndexOf("<project-file>") == 0;
        }

        public override void setWidget(AbstractWidget widget)
        {
        }

        public override void processResponse(string data)
        {
            parseProject(data);
        }

        /// <summary>
        /// The menus are rebuilt, so a project read again on a new link is not listed twice.
        /// </summary>
        public void parseProject(string xml_data)
        {
            Application.DeferredInvoke(delegate(object sender)
            {
                locations.ArrayMenu.Clear();
                function_groups.ArrayMenu.Clear();
            });
            for (int i = 0; i < list_parser.Count; i++)
            {
                list_parser[i].parseEntity(xml_data);
            }
        }
    }
}
