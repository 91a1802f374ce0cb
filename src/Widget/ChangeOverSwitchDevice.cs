using System;
using Microsoft.MediaCenter.UI;
using SoldeRa.Communication.Protocol;

namespace SoldeRa.Widget
{
    /// <summary>
    /// A device driven through one to three buttons, made by createButton once noofbuttons is
    /// set.
    /// </summary>
    public abstract class ChangeOverSwitchDevice : ModelItem
    {
        public string label = "";
        public int app_no;
        public int network;
        public int noofbuttons;

        protected GenericProtocol protocol;

        private ArrayListDataSet arr_buttons = new ArrayListDataSet();

        public void setProtocol(GenericProtocol protocol)
        {
            this.protocol = protocol;
        }

        //--- getter ui binding ---//
        public ArrayListDataSet ArrayButtons
        {
            get { return arr_buttons; }
        }

        public abstract void createButton(string button1label, string button2label, string button3label);
    }
}
