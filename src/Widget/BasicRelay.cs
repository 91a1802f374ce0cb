/*
 * Models one lighting group as a clickable Command and implements LightingDevice. Clicking starts
 * a background WorkerSetLevel whose run calls clickedFunction through the WorkerClicked adapter,
 * which sends a level of 255 or 0 through the protocol, depending on the stored level. Level
 * reports come back through setLevel, which stores the level and notifies IsActive. Subclasses
 * override clickedFunction or setLevel, and setProtocol must have been called before the first
 * click.
 */
using Microsoft.MediaCenter.UI;
using System;
using SoldeRa.Utilities;
using SoldeRa.Communication.Protocol;
using SoldeRa.Communication;

namespace SoldeRa.Widget
{
    /// <summary>
    /// Basic switch for general personality
    /// </summary>
    public class BasicRelay : Command, LightingDevice
    {
        //--- public ---//

        //label of the relay
        public String label;
        
        //function group type
        public int function_group;

        //function type
        public int function_type;

        //application no
        public int app_no;

        //network no
        public int network;

        //group address no
        public int group_address;

        //lighting state
        public int level;

        //icon
        public String icon;

        //--- protected ---//

        //thread worker
        protected WorkerSetLevel worker_setlevel;

        //protocol command
        protected GenericProtocol protocol;

        //--- constructor ---//

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicRelay()
        {
            // Starts empty, so Label is never null and Image falls back to the default bulb.
            label = "";
            icon = "";

            // WorkerClicked adapts this relay to InterfaceSetLevel, so the worker thread ends up
            // calling the virtual clickedFunction.
            worker_setlevel = new WorkerSetLevel(new WorkerClicked(this));

            Invoked += delegate(object sender, EventArgs args)
            {
                clicked();
            };
        }


        /// <summary>
        /// --- begin device interface ---//
        /// </summary>
        public String Label
        {
            get
            {
                return label;
            }
        }

        /// <summary>
        /// --- begin device interface ---//
        /// </summary>
        public virtual Image Image
        {
            get
            {
                // Uses the named icon resource when one is set; an empty name, or an exception
                // from the Image constructor, falls back to the bulb image.
                if (icon != null && icon.Length > 0)
                {
                    try
                    {
                        return new Image("resx://SoldeRa/SoldeRa.Resources/" + icon);
                    }
                    catch (Exception)
                    {
                    }
                }
                return new Image("resx://SoldeRa/SoldeRa.Resources/bulb");
            }
        }

        /// <summary>
        /// --- begin device interface ---//
        /// </summary>
        public virtual bool IsActive
        {
            get
            {
                // Any positive level counts as on, so a dim level of 1 is active and 0 is
                // inactive.
                if (level > 0)
                {
                    return true;
                }
                return false;
            }
        }


        //--- public function ---//

        public int getApplication()
        {
            return app_no;
        }

        public int getGroupAddress()
        {
            return group_address;
        }

        /// <summary>
        /// Must be set before any click, because clickedFunction calls protocol without a null
        /// check.
        /// </summary>
        public void setProtocol(GenericProtocol protocol)
        {
            this.protocol = protocol;
        }

        /// <summary>
        /// Set lighting level
        /// </summary>
        /// <param name="new_level"></param>
        public virtual void setLevel(int new_level, int ramp)
        {
            //save new level
            this.level = new_level;

            //determine is light turn on or off
            Application.DeferredInvoke(delegate(object sender)
            {
                // Only IsActive is notified, because it is the one bound value derived from level
                // in this class.
                this.FirePropertyChanged("IsActive");
            });
        }

        //--- function ---//

        private class WorkerClicked : InterfaceSetLevel
        {
            private BasicRelay basic_relay;
            public WorkerClicked(BasicRelay basic_relay)
            {
                this.basic_relay = basic_relay;
            }

            public void workerFunction()
            {
                basic_relay.clickedFunction();
            }
        }

        private void clicked()
        {
            // A click while the previous send is still running is ignored rather than queued.
            if (worker_setlevel.isRunning() == false)
            {
                worker_setlevel.startWorker();
            }
        }

        protected virtual void clickedFunction()
        {
            int new_level = 0;
            // Toggles the light: a stored level of 0 or below sends 255 (full on), and any
            // positive level, for example 128, sends 0; the ramp is 0.
            if (this.level <= 0)
            {
                new_level = 255;
            }
            protocol.setLevel(app_no, network, group_address, new_level, 0);
        }


        //--- thread class ---//

        protected interface InterfaceSetLevel
        {
            void workerFunction();
        }

        /// <summary>
        /// Generic worker that delegates its run step to an InterfaceSetLevel, so the same thread
        /// class can serve both clicks and dimming.
        /// </summary>
        protected class WorkerSetLevel : ThreadWorker
        {
            private InterfaceSetLevel set_level;
            
            public WorkerSetLevel(InterfaceSetLevel set_level)
                : base(true)
            {
                this.set_level = set_level;
            }

            public override void threadStarted()
            {
            }

            public override void threadStopped()
            {
            }

            public override void run()
            {
                set_level.workerFunction();
            }
        }
    }
}
