/*
 * Reads function groups from XML text and adds each as a menu in the function-group category,
 * cross-linked with every location menu. parseEntity walks the FunctionGroup elements inside each
 * FunctionGroups element, cleans each id and name, and passes them to newFunctionGroup, which
 * changes the menus inside a deferred application call.
 */
namespace SoldeRa.Config.XMLReader.EntityParser
{
    using System;
    using Microsoft.MediaCenter.UI;
    using SoldeRa;
    using System.Collections.Generic;
    using SoldeRa.Markup;
    using SoldeRa.Widget;
    using SoldeRa.Config;
    using System.Web;

    public class ParserFunctionGroup : AbstractEntityParser
    {
        public ParserFunctionGroup(WidgetList widget_list, AddInConfig config, CategoryItem locations, CategoryItem function_groups)
            : base(widget_list, config, locations, function_groups)
        {
        }

        public override void parseEntity(string xml_data)
        {
            List<string> function_group_nodes = getNode("FunctionGroups", xml_data);

            for (int i = 0; i < function_group_nodes.Count; ++i)
            {
                List<string> function_group_list = getNode("FunctionGroup", function_group_nodes[i]);

                for (int j = 0; j < function_group_list.Count; ++j)
                {
                    string xml_id = getAttributeValue(function_group_list[j], "id");
                    string name = getAttributeValue(function_group_list[j], "Name");

                    int id = 0;

                    try
                    {
                        // If the id is missing or not a whole number, id stays 0 and parsing
                        // continues.
                        id = int.Parse(xml_id);
                    }
                    catch (Exception)
                    {
                    }

                    name = HttpUtility.HtmlDecode(name);
                    // Turns any "&apos;" still left after HtmlDecode into an apostrophe.
                    name = name.Replace("&apos;", "'");

                    newFunctionGroup(id, name);
                }
            }
        }

        private void newFunctionGroup(int id, string name)
        {
            // The delegate links only the locations in locations.ArrayMenu at the time it runs, so
            // a location added later gets no entry for this group.
            Application.DeferredInvoke(delegate
            {
                FunctionMenu functionMenu = new FunctionMenu(id, name);
                // The first sub-item of every function menu is this placeholder with id -1 and an
                // empty name, placed ahead of the location entries.
                functionMenu.ArraySub.Add(new SubItem(-1, ""));

                function_groups.ArrayMenu.Add(functionMenu);

                for (int j = 0; j < locations.ArrayMenu.Count; ++j)
                {
                    LocationMenu locationMenu = (LocationMenu)locations.ArrayMenu[j];

                    // The link goes both ways: the location lists this group, and the group lists
                    // the location.
                    locationMenu.ArraySub.Add(new SubItem(id, name));

                    functionMenu.ArraySub.Add(new SubItem(locationMenu.ID, locationMenu.Name));
                }
            });
        }
    }
}
