using System;
using Microsoft.MediaCenter.UI;
using SoldeRa.Communication.Protocol;

namespace SoldeRa.Widget
{
    /// <summary>
    /// One user system IO variable of the gateway, shown as text.
    /// </summary>
    public abstract class BasicSystemIO : ModelItem
    {
        //index of the variable
        public int usio_var;

        //last value reported
        protected String value = "";

        protected GenericProtocol protocol;

        public void setProtocol(GenericProtocol protocol)
        {
            this.protocol = protocol;
        }

        /// <summary>
        /// Asks the gateway for the value; the reply comes through setValue.
        /// </summary>
        public abstract void getStatus();

        public void setValue(String new_value)
        {
            this.value = new_value;
            Application.DeferredInvoke(delegate(object sender)
            {
                this.FirePropertyChanged("Value");
            });
        }

        //--- getter ui binding ---//
        public String Value
        {
            get { return value; }
        }
    }

    /// <summary>
    /// A real-valued variable with the bounds the gateway reports.
    /// </summary>
    public class SystemIOReal : BasicSystemIO
    {
        public double val_min;
        public double val_max;

        public override void getStatus()
        {
            protocol.getUserSystemIOReal(usio_var, 1);
        }
    }
}
