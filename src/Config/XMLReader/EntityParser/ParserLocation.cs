/*
 * Reads locations from XML configuration text and adds one menu entry per location to the shared
 * locations category. parseEntity walks each Locations node and then each Location inside it,
 * taking the id and Name attributes. newLocation then queues the building of a LocationMenu on the
 * UI application, so entries are added when the deferred work runs rather than during the parse.
 */
using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.UI;
using SoldeRa.Widget;
using SoldeRa.Markup;
using System.Web;

namespace SoldeRa.Config.XMLReader.EntityParser
{
    public class ParserLocation : AbstractEntityParser
    {
        public ParserLocation(WidgetList widget_list, AddInConfig config, 
            CategoryItem locations, CategoryItem function_groups) : base(widget_list,config,locations,function_groups)
        {
        }

        public override void parseEntity(string xml_data)
        {
            List<string> xml_locations = getNode("Locations", xml_data);
            for (int i = 0; i < xml_locations.Count; i++)
            {
                  List<string> xml_locations_children = getNode("Location", xml_locations[i]);
                  for (int j = 0; j < xml_locations_children.Count; j++)
                  {
                      string id = getAttributeValue(xml_locations_children[j], "id");              
                      string name = getAttributeValue(xml_locations_children[j], "Name");
                      int index = 0;
                      // A missing or non-numeric id, such as "abc", makes int.Parse throw; the
                      // exception is swallowed and the location keeps index 0.
                      try { index = int.Parse(id); }
                      catch (Exception) { }

                      // To strip &apos;
                      if (name != null && name.Length > 0)
                      {
                          // Decodes entities such as "&amp;" back to plain characters, and the
                          // Replace catches any "&apos;" left afterwards.
                          name = HttpUtility.HtmlDecode(name);
                          // Just in case
                          name = name.Replace("&apos;", "'");
                      }

                      newLocation(index, name);
                  }
 
            }
        }

        private void newLocation(int id, string name)
        {
              // The delegate captures this call's own id and name parameters, so each queued
              // delegate builds the menu for its own location.
              Application.DeferredInvoke(delegate
              {
                  LocationMenu temp_location = new LocationMenu(id, name);
                  // Nested status option
                  temp_location.ArraySub.Add(new SubItem(-1, ""));
                  // Add Location menu object to the Locations Category
                  locations.ArrayMenu.Add(temp_location);
              });
        }
    }
}
