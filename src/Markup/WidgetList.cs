using System;
using SoldeRa.Communication.Protocol;
using SoldeRa.Widget;

namespace SoldeRa.Markup
{
    /// <summary>
    /// The program's widgets, one of each kind.
    /// </summary>
    public class WidgetList
    {
        private Lighting lighting = new Lighting();
        private HVAC hvac = new HVAC();
        private SystemIO system_io = new SystemIO();

        //--- getter ui binding ---//
        public Lighting Lighting
        {
            get { return lighting; }
        }

        //--- getter ui binding ---//
        public HVAC HVAC
        {
            get { return hvac; }
        }

        //--- getter ui binding ---//
        public SystemIO SystemIO
        {
            get { return system_io; }
        }

        /// <summary>
        /// Hands the protocol to every device of every widget.
        /// </summary>
        public void setProtocol(GenericProtocol protocol)
        {
            lighting.setProtocol(protocol);
            hvac.setProtocol(protocol);
            system_io.setProtocol(protocol);
        }
    }
}
