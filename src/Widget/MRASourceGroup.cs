using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter;

using SoldeRa.Communication.Protocol;

namespace SoldeRa.Widget
{
    /// <summary>
    /// Source selector for MRA source selection
    /// </summary>
    public class MRASourceGroup : ModelItem, LightingDevice
    {
        //--- public ---//

        //cbus network
        public Int32 network;

        //cbus application no
        public Int32 app_no;

        //cbus group address
        public Int32 group_address;

        //--- private ---//

        //cbus protocol
        private GenericProtocol protocol;

        //list of MRA source
        private ArrayListDataSet arr_mrasources = new ArrayListDataSet();

        /// <summary>
        /// Constructor
        /// </summary>
        public MRASourceGroup(List<String> list_sourcelabel, List<Int32> list_sourcelevel)
            : base()
        {
            // Labels and levels are paired by index. The level list needs at least as many entries
            // as the label list; extra levels are ignored.
            for (int loop = 0; loop < list_sourcelabel.Count; ++loop)
            {
                MRASource source = new MRASource(list_sourcelabel[loop], list_sourcelevel[loop], this);
                arr_mrasources.Add(source);
            }
        }

        /// <summary>
        /// Getter label
        /// </summary>
        public String Label
        {
            // The group has no label or image of its own. The device interface gets an empty
            // string and a null image.
            get { return ""; }
        }

        /// <summary>
        /// Getter image
        /// </summary>
        public Image Image
        {
            get { return null; } 
        }

        /// <summary>
        /// Getter application no
        /// </summary>
        /// <returns></returns>
        public Int32 getApplication() { return app_no; }

        /// <summary>
        /// Getter group address
        /// </summary>
        /// <returns></returns>
        public Int32 getGroupAddress() { return group_address; }

        /// <summary>
        /// Setter protocol
        /// </summary>
        /// <param name="protocol"></param>
        public void setProtocol(GenericProtocol protocol) { this.protocol = protocol; }

        /// <summary>
        /// Set data
        /// </summary>
        /// <param name="new_level"></param>
        public void setLevel(int new_level, int ramp)
        {
            // Every source whose level equals new_level is selected and all others are cleared.
            // Duplicate levels select several sources; a level matching none leaves all
            // unselected.
            for (int loop = 0; loop < arr_mrasources.Count; ++loop)
            {
                MRASource source = (MRASource)arr_mrasources[loop];
                if (source.Level == new_level)
                {
                    source.IsSelected = true;
                }
                else
                {
                    source.IsSelected = false;
                }
            }

            // The source list is already updated before this, so SelectedSource reads the new
            // selection when the UI asks.
            Application.DeferredInvoke(delegate(object sender)
            {
                this.FirePropertyChanged("SelectedSource");
            });
        }

        /// <summary>
        /// Gets the selected source label as string
        /// </summary>
        public String SelectedSource
        {
            get {
                String return_label = "";
                // Selected labels are joined with commas in list order. Two sources sharing a
                // level give "A,B"; no selection gives an empty string.
                for (int loop = 0; loop < arr_mrasources.Count; ++loop)
                {
                    MRASource source = (MRASource)arr_mrasources[loop];
                    if (source.IsSelected)
                    {
                        if (return_label.Length <= 0)
                        {
                            return_label = source.Label;
                        }
                        else
                        {
                            return_label = return_label + "," + source.Label;
                        }
                    }
                }
                return return_label;
            }
        }

        /// <summary>
        /// Select source
        /// </summary>
        /// <param name="level"></param>
        public void selectSource(Int32 level)
        {
            // Only sends the level. Selection is not changed until the network reports it through
            // setLevel.
            protocol.setLevel(app_no, network, group_address, level, 0);
        }

        //get model data --- for main page ui binding ---//
        public ArrayListDataSet ArrayMRASource
        {
            get { return arr_mrasources; }
        }
    }
}
