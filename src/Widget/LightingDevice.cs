using System;
using Microsoft.MediaCenter.UI;
using SoldeRa.Communication.Protocol;

namespace SoldeRa.Widget
{
    /// <summary>
    /// A device on one group address of one application, told each new level the network
    /// reports.
    /// </summary>
    public interface LightingDevice
    {
        String Label { get; }
        Image Image { get; }
        int getApplication();
        int getGroupAddress();
        void setProtocol(GenericProtocol protocol);
        void setLevel(int new_level, int ramp);
    }
}
