/*
 * Defines Media Center command buttons whose label and action follow device state. The base class
 * routes Invoked to an abstract clicked and queues a Label change notice through
 * Application.DeferredInvoke. The curtain buttons subscribe to group address level events and swap
 * their action and label as a curtain moves or stops; the three-button and shutter buttons keep
 * one fixed action. Constructors set the label field directly, which sends no change notice.
 */
using System;
using Microsoft.MediaCenter.UI;

namespace SoldeRa.Widget
{
	public abstract class ChangeOverButton : Command
	{
		public string label;
		public abstract void clicked();
		public ChangeOverButton()
		{
			this.Invoked += (sender, args) => this.clicked();
		}
		// notifies all ui of a label change
		public string Label
		{
			get
			{
                return label;
			}
			set
			{
				label = value;
				// The notice is deferred rather than raised inside the setter, which may run from
				// a level event outside the UI flow.
				Application.DeferredInvoke(delegate
				{
					FirePropertyChanged("Label");
				});
			}
		}
		void clicked(object sender, EventArgs args)
		{
			this.clicked();
		}
	}
	public class Curtain1Button : ChangeOverButton
	{
		private CurtainControlDevice.CurtainButtonAction button_action;
		private CurtainControlDevice device;
		private string label_up;
		private string label_stop;
		private string label_down;
		private bool flag_up = true; // 1 button system, up or down will follow after handle stop
		public Curtain1Button(CurtainControlDevice device, string label_up, string label_stop, string label_down)
		{
			this.device = device;
			// One button cycles up, stop, down, stop, up; e.g. the up level rising above 0 turns
			// the button into stop, and falling back to 0 then offers down.
			this.device.upga.event_handler += new CurtainControlDevice.GroupAddress.NewLevel(eventUp);
			this.device.downga.event_handler += new CurtainControlDevice.GroupAddress.NewLevel(eventDown);
			this.label_up = label_up;
			this.label_stop = label_stop;
			this.label_down = label_down;
			flag_up = true;
			this.button_action = new CurtainControlDevice.CurtainButtonAction(this.device.up);
			this.label = this.label_up;
		}
		public override void clicked()
		{
			button_action();
		}
		private void eventUp(EventArgs arg)
		{
			if (device.upga.level > 0)
			{
				button_action = new CurtainControlDevice.CurtainButtonAction(device.stop);
				Label = label_stop;
				flag_up = false;
			}
			else if (device.upga.level <= 0 && (flag_up == false))
			{
				button_action = new CurtainControlDevice.CurtainButtonAction(device.down);
				Label = label_down;
			}
		}
		private void eventDown(EventArgs arg)
		{
			if (device.downga.level > 0)
			{
				button_action = new CurtainControlDevice.CurtainButtonAction(device.stop);
				Label = label_stop;
				flag_up = true;
			}
			else if (device.downga.level <= 0 && (flag_up == true))
			{
				button_action = new CurtainControlDevice.CurtainButtonAction(device.up);
				Label = label_up;
			}
		}
	}

	public class Curtain2Button : ChangeOverButton
	{
		private CurtainControlDevice.CurtainButtonAction button_action;
		private CurtainControlDevice.CurtainButtonAction button_run;
		private CurtainControlDevice.CurtainButtonAction button_stop;
		private CurtainControlDevice.GroupAddress group_address;
		private string label_button = "";
		private string label_stop = "";
		public Curtain2Button(string label_button, string label_stop, CurtainControlDevice.GroupAddress group_address, CurtainControlDevice.CurtainButtonAction button_run, CurtainControlDevice.CurtainButtonAction button_stop)
		{
			this.label_button = label_button;
			this.label_stop = label_stop;
			this.group_address = group_address;
			this.label = this.label_button;

			this.button_run = button_run;
			this.button_stop = button_stop;

			this.button_action = button_run;

			group_address.event_handler += new CurtainControlDevice.GroupAddress.NewLevel(eventLevel);
		}
		public override void clicked()
		{
			if (button_action != null)
			{
				button_action();
			}
		}		
		private void eventLevel(EventArgs arg)
		{
			// Any level above 0 shows the stop action; 0 or below returns the run action and its
			// label.
			if (group_address.level > 0)
			{
				button_action = button_stop;
				Label = label_stop;
			}
			else if (group_address.level <= 0)
			{
				button_action = button_run;
				Label = label_button;
			}
		}
	}

	public class Curtain3Button : ChangeOverButton
	{
		private CurtainControlDevice.CurtainButtonAction button_action;
		private CurtainControlDevice device;
		public Curtain3Button(CurtainControlDevice device, string label, CurtainControlDevice.CurtainButtonAction button_action)
		{
			this.device = device;
			this.label = label;
			this.button_action = button_action;
		}
		public override void clicked()
		{
			if (button_action != null)
			{
				button_action();
			}
		}
	}
	public class ShutterRelayButton : ChangeOverButton
	{
		private int action_selector;
		private ShutterRelayDevice device;
		public ShutterRelayButton(ShutterRelayDevice device, string label, int action_selector)
		{
			this.device = device;
			this.label = label;
			this.action_selector = action_selector;
		}
		public override void clicked()
		{
			device.trigger(action_selector);
		}
	}
}
