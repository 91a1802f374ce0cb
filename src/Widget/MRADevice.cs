using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter;

using SoldeRa.Communication;
using SoldeRa.Communication.Protocol;
using SoldeRa.Utilities;

namespace SoldeRa.Widget
{
    /// <summary>
    /// MRA990D controller unit
    /// control group of properties in a cbus lighting panel
    /// </summary>
    public class MRADevice : Command
    {
        //--- public ---//

        //function group code
        public int function_group;

        //function code
        public int function_type;

        //label of the panel
        public string label = "";

        //--- protected ---//

        //application number
        private int app_no;

        //network no
        private int network;

        //device's properties
        private MRAProperty mra_volume;
        private MRAProperty mra_bass;
        private MRAProperty mra_treble;
        private MRASourceGroup mrasource_group;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lighting"></param>
        public MRADevice(Lighting lighting, List<String> list_sourcelabel, List<Int32> list_sourcelevel)
            : base()
        {
            // Each property and the source group is a separate device registered with the lighting
            // object below, so each one receives its own incoming levels. The MRADevice itself is
            // never passed to addDevice.
            mra_volume = new MRAProperty();
            mra_bass = new MRAProperty();
            mra_treble = new MRAProperty();
            mrasource_group = new MRASourceGroup(list_sourcelabel, list_sourcelevel);

            //set device name
            mra_volume.label = "Volume";
            mra_bass.label = "Bass";
            mra_treble.label = "Treble";

            //associate device to lighting
            lighting.addDevice(mra_volume);
            lighting.addDevice(mra_bass);
            lighting.addDevice(mra_treble);
            lighting.addDevice(mrasource_group);
        }

        /// <summary>
        /// Set application number
        /// </summary>
        public int AppNo
        {
            get { return app_no; }
            set
            {
                // Each child keeps its own app_no copy. Set the number through this property so
                // all four stay equal; writing a child's field directly makes it differ from
                // AppNo.
                this.app_no = value;
                mra_volume.app_no = this.app_no;
                mra_bass.app_no = this.app_no;
                mra_treble.app_no = this.app_no;
                mrasource_group.app_no = app_no;
            }

        }

        /// <summary>
        /// Set network
        /// </summary>
        public int Network
        {
            get { return network; }
            set
            {
                // Copied to all four children like AppNo. Group addresses are not touched here;
                // each child keeps its own.
                this.network = value;
                mra_volume.network = this.network;
                mra_bass.network = this.network;
                mra_treble.network = this.network;
                mrasource_group.network = network;
            }
        }

        /// <summary>
        /// Set the increment percent of the properties
        /// </summary>
        /// <param name="percent"></param>
        public void setIncrement(int percent)
        {
            // The source group is left out because it has no step size. The percent is added or
            // subtracted once per dimmUp or dimmDown press.
            mra_volume.increment_percent = percent;
            mra_bass.increment_percent = percent;
            mra_treble.increment_percent = percent;
        }

        /// <summary>
        /// Set the dimmer secs for volume
        /// </summary>
        /// <param name="secs"></param>
        public void setDimmingDelay(Int32 secs)
        {
            // Applies to bass and treble as well as volume. Seconds: 2 makes each property wait
            // 2000 ms before sending.
            mra_volume.delay_secs = secs;
            mra_bass.delay_secs = secs;
            mra_treble.delay_secs = secs;
        }


        /// <summary>
        /// Get properties --- for ui binding ---//
        /// </summary>
        public String Label
        {
            get
            {
                return label;
            }
        }

        /// <summary>
        /// Get properties
        /// </summary>
        public BasicDimmerSwitch MRAVolume
        {
            get
            {
                return mra_volume;
            }
        }

        /// <summary>
        /// Get properties
        /// </summary>
        public BasicDimmerSwitch MRABass
        {
            get
            {
                return mra_bass;
            }
        }

        /// <summary>
        /// Get properties
        /// </summary>
        public BasicDimmerSwitch MRATreble
        {
            get
            {
                return mra_treble;
            }
        }

        /// <summary>
        /// Get source selector
        /// </summary>
        public MRASourceGroup MRASourceGroup
        {
            get
            {
                return mrasource_group;
            }
        }

    }
}
