using System;
using Microsoft.MediaCenter.UI;
using SoldeRa.Communication.Protocol;

namespace SoldeRa.Widget
{
    /// <summary>
    /// A group of devices of one kind, listed for the UI, that share the program's protocol.
    /// </summary>
    public abstract class AbstractWidget : ModelItem
    {
        private ArrayListDataSet arr_content = new ArrayListDataSet();

        public ArrayListDataSet ArrayContent
        {
            get { return arr_content; }
        }

        /// <summary>
        /// Hands the protocol to every device held.
        /// </summary>
        public abstract void setProtocol(GenericProtocol protocol);

        public virtual void addDevice(Object obj_device)
        {
            arr_content.Add(obj_device);
        }
    }
}
