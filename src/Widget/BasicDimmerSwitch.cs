using Microsoft.MediaCenter.UI;
using SoldeRa.Communication.Protocol;
using SoldeRa.Utilities;

namespace SoldeRa.Widget
{
    /// <summary>
    /// Basic dimmer switch for personality that capable of light dimming
    /// </summary>
    public abstract class BasicDimmerSwitch : BasicRelay
    {
        /// <summary>
        /// current level
        /// </summary>
        public int level_percent;//level in percentage 1% - 100%

        /// <summary>
        /// pending level
        /// </summary>
        public int delay_level_percent;//delay level in percentage 1% - 100%

        /// <summary>
        /// ramprate in secs
        /// </summary>
        public int ramprate;

        /// <summary>
        /// Increment percentage for each level change
        /// </summary>
        public int increment_percent = 10;

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicDimmerSwitch() { }

        /// <summary>
        /// Set the delay lighting level in percentage
        /// </summary>
        public int DelayLightingLevelPercent
        {
            // Pending level, changed by dimming presses before it is sent. level_percent holds the
            // level last shown from the network or the ramp animation.
            get { return this.delay_level_percent; }
            set
            {
                // The field is written at once; only the two notifications are deferred to the UI
                // thread.
                this.delay_level_percent = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("DelayLightingLevelPercent");
                    this.FirePropertyChanged("DelayLightingLevelPercentFloat"); //update ui
                });
            }
        }

        /// <summary>
        /// Set the delay lighting level in a float percentage (0 - 1.0)
        /// </summary>
        public float DelayLightingLevelPercentFloat
        {
            get
            {
                // Scaled for UI bindings that expect 0 to 1.0: 50 gives 0.5. Nothing is clamped
                // here, so 105 would give 1.05.
                return this.delay_level_percent / 100f;
            }
        }

        /// <summary>
        /// Set the lighting level in percentage
        /// </summary>
        public int LightingLevelPercent
        {
            get { return this.level_percent; }
            set
            {
                this.level_percent = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("LightingLevelPercent");
                    this.FirePropertyChanged("LightingLevelPercentFloat"); //update ui
                });
            }
        }

        /// <summary>
        /// Set the lighting level in a float percentage (0 - 1.0)
        /// </summary>
        public float LightingLevelPercentFloat
        {
            get
            {
                // Same scaling as DelayLightingLevelPercentFloat: 30 gives 0.3.
                return this.level_percent / 100f;
            }
        }


        /// <summary>
        /// Functions interface
        /// </summary>
        public abstract void dimmUp();

        /// <summary>
        /// Functions interface
        /// </summary>
        public abstract void dimmDown();

    }
}
