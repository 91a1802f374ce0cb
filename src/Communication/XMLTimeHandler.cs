using System;
using Microsoft.MediaCenter.UI;
using SoldeRa.Config;

namespace SoldeRa.Communication
{
    /// <summary>
    /// Shows the gateway's time, as the keep-alives report it.
    /// </summary>
    public class XMLTimeHandler : ModelItem
    {
        private String time = "";

        public String Time
        {
            get { return time; }
        }

        /// <summary>
        /// Takes the cbustimechanged value of a keep-alive, e.g. "14:05".
        /// </summary>
        public void eventTimeChanged(String data)
        {
            time = AddInConfig.getPropValue(data, "cbustimechanged");
            Application.DeferredInvoke(delegate(object sender)
            {
                this.FirePropertyChanged("Time");
            });
        }
    }
}
