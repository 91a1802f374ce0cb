/*
 * Holds three yes-or-no flags about the gateway link for the UI to bind to. Each setter stores the
 * new value at once, then queues the change notice through Application.DeferredInvoke. The getter
 * therefore already gives the new value on the calling thread, while bound UI hears of the change
 * later, when the queued call runs.
 */
using System;
using Microsoft.MediaCenter.UI;

namespace SoldeRa.Communication
{
    /// <summary>
    /// State of the gateway link for the UI, kept up to date by the keep-alives.
    /// </summary>
    public class CommStatus : ModelItem
    {
        private Boolean got_keepalive;
        private Boolean is_cbus_not_connected;
        private Boolean is_cni_transparent;

        public Boolean GotKeepAlive
        {
            get { return got_keepalive; }
            set
            {
                got_keepalive = value;
                // The notice is queued on every set, even when the value is unchanged, so setting
                // false twice gives two notices.
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("GotKeepAlive");
                });
            }
        }

        public Boolean IsCBusNotConnected
        {
            get { return is_cbus_not_connected; }
            set
            {
                is_cbus_not_connected = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("IsCBusNotConnected");
                });
            }
        }

        public Boolean IsCNITransparent
        {
            get { return is_cni_transparent; }
            set
            {
                is_cni_transparent = value;
                Application.DeferredInvoke(delegate(object sender)
                {
                    this.FirePropertyChanged("IsCNITransparent");
                });
            }
        }
    }
}
