/*
 * Relay adds nothing to BasicRelay. Relay2State always reports active and picks its on or off icon
 * by whether the level is above 0.
 */
using Microsoft.MediaCenter.UI;


namespace SoldeRa.Widget
{
    public class Relay : BasicRelay
    {
    }

	public class Relay2State : Relay
	{
		public string icon_off = "off";
		public string icon_on = "on";
		public override void setLevel(int new_level, int ramp)
		{
			this.level = new_level;
			Application.DeferredInvoke(delegate
			{
				FirePropertyChanged("Image");
			});
		}
		public override bool IsActive
		{
			get
			{
				return true;
			}
		}
		public override Image Image
		{
			get
			{
				if (level > 0)
				{
					// The icon names are appended to the resource path, so they must name
					// resources in SoldeRa.Resources.
					return new Image("resx://SoldeRa/SoldeRa.Resources/" + icon_on);
				}
				else
				{
					return new Image("resx://SoldeRa/SoldeRa.Resources/" + icon_off);
				}
			}
		}
	}
}
