using Microsoft.MediaCenter.UI;

namespace SoldeRa.Widget
{
    public class Preset : Relay
    {
        public int level_preset;

        /// <summary>
        /// Active only on an exact match, e.g. with level_preset 128 a level of 127 is inactive.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                if (level == level_preset)
                {
                    return true;
                }
                return false;
            }
        }
        protected override void clickedFunction()
        {
            // A click always sends the preset level with ramp 0.
            protocol.setLevel(app_no, network, group_address, level_preset, 0);
        }
		public override void setLevel(int new_level, int ramp)
		{
			// The ramp is ignored; only the IsActive notice is raised, since that is what depends
			// on the level.
			this.level = new_level;
			Application.DeferredInvoke(delegate
			{
				FirePropertyChanged("IsActive");
			});
		}
    }
}
