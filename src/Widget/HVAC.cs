/*
 * Widget whose content list holds HVAC devices; setProtocol passes one protocol object to each
 * device already added.
 */
namespace SoldeRa.Widget
{
    using SoldeRa.Communication.Protocol;
    using SoldeRa.Config;
    using SoldeRa.Markup;
    using SoldeRa.Utilities;
    using Microsoft.MediaCenter.UI;
    using System;

    public class HVAC : AbstractWidget
    {
        public override void setProtocol(GenericProtocol protocol)
        {
            // Every item is cast to HVACDevice, so addDevice must only receive HVACDevice objects;
            // devices added after this call get no protocol until it is called again.
            for (int i = 0; i < this.ArrayContent.Count; i++)
            {
                HVACDevice item = (HVACDevice) this.ArrayContent[i];
                item.setProtocol(protocol);
            }
        }

        public override void addDevice( Object obj_device)
        {
            this.ArrayContent.Add(obj_device);
        }
    }
}
