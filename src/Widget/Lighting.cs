using System;
using SoldeRa.Communication.Protocol;

namespace SoldeRa.Widget
{
    /// <summary>
    /// Holds the lighting devices, and the change-over devices that send through the same
    /// application.
    /// </summary>
    public class Lighting : AbstractWidget
    {
        public override void setProtocol(GenericProtocol protocol)
        {
            for (int i = 0; i < ArrayContent.Count; i++)
            {
                if (ArrayContent[i] is LightingDevice)
                {
                    ((LightingDevice)ArrayContent[i]).setProtocol(protocol);
                }
                else if (ArrayContent[i] is ChangeOverSwitchDevice)
                {
                    ((ChangeOverSwitchDevice)ArrayContent[i]).setProtocol(protocol);
                }
            }
        }
    }
}
