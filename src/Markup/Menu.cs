using System;
using Microsoft.MediaCenter.UI;

namespace SoldeRa.Markup
{
    /// <summary>
    /// A top menu, such as the locations or the function groups.
    /// </summary>
    public class CategoryItem : ModelItem
    {
        private ArrayListDataSet arr_menu = new ArrayListDataSet();

        //--- getter ui binding ---//
        public ArrayListDataSet ArrayMenu
        {
            get { return arr_menu; }
        }
    }

    /// <summary>
    /// A menu entry: a location or function group by id and name.
    /// </summary>
    public class SubItem : ModelItem
    {
        private int id;
        private String name;

        //constructor
        public SubItem(int id, String name)
            : base()
        {
            this.id = id;
            this.name = name;
        }

        //--- getter ui binding ---//
        public int ID
        {
            get { return id; }
        }

        //--- getter ui binding ---//
        public String Name
        {
            get { return name; }
        }
    }

    /// <summary>
    /// A location, listing the function groups found in it.
    /// </summary>
    public class LocationMenu : SubItem
    {
        private ArrayListDataSet arr_sub = new ArrayListDataSet();

        //constructor
        public LocationMenu(int id, String name)
            : base(id, name)
        {
        }

        //--- getter ui binding ---//
        public ArrayListDataSet ArraySub
        {
            get { return arr_sub; }
        }
    }

    /// <summary>
    /// A function group, listing the locations it is found in.
    /// </summary>
    public class FunctionMenu : LocationMenu
    {
        //constructor
        public FunctionMenu(int id, String name)
            : base(id, name)
        {
        }
    }
}
