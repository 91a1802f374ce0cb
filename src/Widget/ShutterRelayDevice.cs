using Microsoft.MediaCenter.UI;

namespace SoldeRa.Widget
{
   public class ShutterRelayDevice : ChangeOverSwitchDevice
	{
		public int ga;
		public void trigger(int action_selector)
		{
			// The action selector is sent as the level on group address ga with ramp 0.
			protocol.setLevel(app_no, network, ga, action_selector,0);
		}
		/// <summary>
		/// Creates one, two or three buttons from noofbuttons, each bound to a fixed action
		/// selector; any other count creates none, and labels beyond the count are ignored.
		/// </summary>
		public override void createButton(string button1label, string button2label, string button3label)
		{
			if (noofbuttons == 1)
			{
				ShutterRelayButton button = new ShutterRelayButton(this, button1label, 249);
				ArrayButtons.Add(button);
			}
			else if (noofbuttons == 2)
			{
				ShutterRelayButton button1 = new ShutterRelayButton(this, button1label, 252);
				ShutterRelayButton button2 = new ShutterRelayButton(this, button2label, 2);
				ArrayButtons.Add(button1);
				ArrayButtons.Add(button2);
			}
			else if (noofbuttons == 3)
			{
				ShutterRelayButton button1 = new ShutterRelayButton(this, button1label, 255);
				ShutterRelayButton button2 = new ShutterRelayButton(this, button2label, 5);
				ShutterRelayButton button3 = new ShutterRelayButton(this, button3label, 0);
				ArrayButtons.Add(button1);
				ArrayButtons.Add(button2);
				ArrayButtons.Add(button3);
			}
		}
	}
}
