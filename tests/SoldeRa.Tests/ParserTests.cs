/*
 * Runs the project parsers on one fixed text that holds XML entities, a location without an id,
 * and an element with separate start and end tags. getNode and getAttributeValue work on raw
 * strings. The parseEntity calls fill the two shared category lists, and each menu links to the
 * other category's items.
 */
using SoldeRa.Config;
using SoldeRa.Config.XMLReader.EntityParser;
using SoldeRa.Markup;
using Xunit;

namespace SoldeRa.Tests
{
    /// <summary>
    /// Reading a project's text into the location and function-group menus.
    /// </summary>
    public class ParserTests
    {
        private const string project = "<Project>\n"
            + "<Locations>\n<Location id=\"1\" Name=\"Living Room\" />\n<Location Name=\"Kid&apos;s Room\"></Location>\n</Locations>\n"
            + "<FunctionGroups><FunctionGroup id=\"7\" Name=\"Lights &amp; Fans\" /></FunctionGroups>\n"
            + "</Project>";

        /// <summary>
        /// xUnit makes a new instance for each test, so these lists start empty every time.
        /// </summary>
        private CategoryItem locations = new CategoryItem();
        private CategoryItem function_groups = new CategoryItem();

        private ParserScene parser()
        {
            return new ParserScene(new WidgetList(), null, locations, function_groups);
        }

        [Fact]
        public void GetNodeFindsEachElementOfExactlyThatName()
        {
            // Only elements named exactly Location are returned, whole and in document order, in
            // both self-closing and paired forms; Locations counts as a different name.
            Assert.Equal(new[] { "<Location id=\"1\" Name=\"Living Room\" />", "<Location Name=\"Kid&apos;s Room\"></Location>" },
                parser().getNode("Location", project));
            Assert.Single(parser().getNode("Locations", project));
            // A prefix of an element name doesn't match.
            Assert.Empty(parser().getNode("Loc", project));
        }

        [Fact]
        public void GetAttributeValueReadsTheStartTagRaw()
        {
            // The value comes back undecoded, with its entity still in it.
            Assert.Equal("Kid&apos;s Room", parser().getAttributeValue("<Location Name=\"Kid&apos;s Room\"></Location>", "Name"));
            // Only attributes of the start tag count. A child element named id gives an empty
            // string, and so does an attribute whose name merely ends in id.
            Assert.Equal("", parser().getAttributeValue("<Location Name=\"x\"><id>3</id></Location>", "id"));
            Assert.Equal("", parser().getAttributeValue("<Location xid=\"3\" />", "id"));
        }

        [Fact]
        public void LocationsAndFunctionGroupsBecomeCrossLinkedMenus()
        {
            new ParserLocation(new WidgetList(), null, locations, function_groups).parseEntity(project);
            new ParserFunctionGroup(new WidgetList(), null, locations, function_groups).parseEntity(project);

            Assert.Equal(2, locations.ArrayMenu.Count);
            LocationMenu kids_room = (LocationMenu)locations.ArrayMenu[1];
            // A location without an id gets ID 0, and its name is decoded.
            Assert.Equal(0, kids_room.ID);
            Assert.Equal("Kid's Room", kids_room.Name);
            // Entry 1 of a location's sub list is the first function group, and entry 1 of a
            // group's is the first location. The group has 3 entries for its 2 locations.
            Assert.Equal("Lights & Fans", ((SubItem)kids_room.ArraySub[1]).Name);

            Assert.Equal(1, function_groups.ArrayMenu.Count);
            FunctionMenu lights = (FunctionMenu)function_groups.ArrayMenu[0];
            Assert.Equal(7, lights.ID);
            Assert.Equal(3, lights.ArraySub.Count);
            Assert.Equal("Living Room", ((SubItem)lights.ArraySub[1]).Name);
        }
    }
}
