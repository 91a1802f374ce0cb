using System;
using Microsoft.MediaCenter.UI;
using SoldeRa.Communication.Protocol;

namespace SoldeRa.Widget
{
    /// <summary>
    /// Curtain driven by two group addresses, one that runs it up and one that runs it down.
    /// Both are registered with the lighting widget, so their buttons follow the levels the
    /// network reports.
    /// </summary>
    public class CurtainControlDevice : ChangeOverSwitchDevice
    {
        public delegate void CurtainButtonAction();

        public GroupAddress upga;
        public GroupAddress downga;

        public CurtainControlDevice(Lighting lighting)
        {
            upga = new GroupAddress(this);
            downga = new GroupAddress(this);

            //associate group addresses to lighting
            lighting.addDevice(upga);
            lighting.addDevice(downga);
        }

        public void up()
        {
            protocol.setLevel(app_no, network, upga.group_address, 255, 0);
        }

        public void down()
        {
            protocol.setLevel(app_no, network, downga.group_address, 255, 0);
        }

        public void stop()
        {
            protocol.setLevel(app_no, network, upga.group_address, 0, 0);
            protocol.setLevel(app_no, network, downga.group_address, 0, 0);
        }

        /// <summary>
        /// 1 button cycles up, stop, down; 2 buttons run up and down, each turning to stop
        /// (button3label) while it runs; 3 buttons are up, stop and down.
        /// </summary>
        public override void createButton(string button1label, string button2label, string button3label)
        {
            if (noofbuttons == 1)
            {
                ArrayButtons.Add(new Curtain1Button(this, button1label, button2label, button3label));
            }
            else if (noofbuttons == 2)
            {
                ArrayButtons.Add(new Curtain2Button(button1label, button3label, upga, new CurtainButtonAction(up), new CurtainButtonAction(stop)));
                ArrayButtons.Add(new Curtain2Button(button2label, button3label, downga, new CurtainButtonAction(down), new CurtainButtonAction(stop)));
            }
            else if (noofbuttons == 3)
            {
                ArrayButtons.Add(new Curtain3Button(this, button1label, new CurtainButtonAction(up)));
                ArrayButtons.Add(new Curtain3Button(this, button2label, new CurtainButtonAction(stop)));
                ArrayButtons.Add(new Curtain3Button(this, button3label, new CurtainButtonAction(down)));
            }
        }

        /// <summary>
        /// One of the curtain's group addresses; raises event_handler on each new level.
        /// </summary>
        public class GroupAddress : LightingDevice
        {
            public delegate void NewLevel(EventArgs arg);
            public event NewLevel event_handler;

            public int group_address;
            public int level;

            private CurtainControlDevice device;

            public GroupAddress(CurtainControlDevice device)
            {
                this.device = device;
            }

            public String Label
            {
                get { return device.label; }
            }

            public Image Image
            {
                get { return null; }
            }

            public int getApplication()
            {
                return device.app_no;
            }

            public int getGroupAddress()
            {
                return group_address;
            }

            /// <summary>
            /// The curtain, which the lighting widget does not hold itself, gets the protocol here.
            /// </summary>
            public void setProtocol(GenericProtocol protocol)
            {
                device.setProtocol(protocol);
            }

            public void setLevel(int new_level, int ramp)
            {
                this.level = new_level;
                if (event_handler != null)
                {
                    event_handler(null);
                }
            }
        }
    }
}
