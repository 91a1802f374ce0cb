using System;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter;

namespace SoldeRa.Widget
{
    /// <summary>
    /// Source selection model for MRA source
    /// </summary>
    public class MRASource : Command
    {
        //source label
        private String label = "";

        //cbus control level--binary
        private Int32 level;

        //is selected--false or true
        private Boolean selected;

        //parent group
        private MRASourceGroup group;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="label"></param>
        /// <param name="level"></param>
        public MRASource(string label, Int32 level, MRASourceGroup group)
        {
            this.label = label;
            this.level = level;
            this.group = group;

            // Clicking only sends this source's level. IsSelected changes later, when that level
            // comes back through the group's setLevel.
            Invoked += delegate(object sender, EventArgs args)
            {
                group.selectSource(this.level);
            };
        }

        /// <summary>
        /// Is source selected
        /// </summary>
        public Boolean IsSelected
        {
            get
            {
                return this.selected;
            }
            set
            {
                selected = value;
                // The field is set at once; the notification is queued for the UI thread.
                Application.DeferredInvoke(delegate(object sender) {
                    this.FirePropertyChanged("IsSelected");
                });
            }
        }

        /// <summary>
        /// Get source name
        /// </summary>
        public String Label
        {
            get { return label; }
        }

        /// <summary>
        /// Get source level
        /// </summary>
        public Int32 Level
        {
            get { return level; }
        }
    }
}
