using System;
using System.Collections.Generic;
using SoldeRa.Config;
using SoldeRa.Utilities;
using SoldeRa.Communication.Protocol.Handler;

namespace SoldeRa.Communication
{
    /// <summary>
    /// Owns the gateway link: the connection daemon makes it, and a reader worker hands every
    /// message to each registered protocol handler. When the gateway ends the link, the daemon
    /// is started again.
    /// </summary>
    public class XMLSocketHandler
    {
        public delegate void XMLSocketHandlerCaller(EventArgs arg);
        public event XMLSocketHandlerCaller handler_stoping;

        public AddInConfig conf;
        public XMLSocket socket;
        public ConnectionDaemon conn_daemon;
        public CommStatus comm_status;

        private List<AbstractProtocolHandler> list_handler = new List<AbstractProtocolHandler>();
        private WorkerExec worker_reader;
        private bool stopping;

        public XMLSocketHandler(AddInConfig conf)
        {
            this.conf = conf;
            socket = new XMLSocket();
            comm_status = new CommStatus();
            conn_daemon = new ConnectionDaemon(this);
            worker_reader = new WorkerExec();
            worker_reader.event_exec += new WorkerExec.ExecFunction(this.readMessages);

            // linking
            conn_daemon.event_connected += delegate(SocketEventArg arg) { worker_reader.startWorker(); };
            conn_daemon.event_disconnected += delegate(SocketEventArg arg) { worker_reader.stopWorker(); };
        }

        /// <summary>
        /// Called by each protocol handler as it is made.
        /// </summary>
        public void addHandler(AbstractProtocolHandler handler)
        {
            list_handler.Add(handler);
        }

        public void start()
        {
            stopping = false;
            conn_daemon.startWorker();
        }

        public void stop()
        {
            stopping = true;
            conn_daemon.stopWorker();
            if (handler_stoping != null)
            {
                handler_stoping(null);
            }
            socket.close();
            worker_reader.stopWorker();
        }

        private void readMessages(EventArgs args)
        {
            string data;
            while ((data = socket.readMessage()) != null)
            {
                for (int i = 0; i < list_handler.Count; i++)
                {
                    // A message a handler cannot read is dropped, and the link goes on.
                    try
                    {
                        list_handler[i].receive(data);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // The gateway ended the link.
            if (!stopping && !conn_daemon.isRunning())
            {
                conn_daemon.startWorker();
            }
        }

        //--- keep alive monitor events ---//

        public void keepalive_running(EventArgs arg)
        {
        }

        public void keepalive_stop(EventArgs arg)
        {
            comm_status.GotKeepAlive = false;
        }

        public void keepalive_signal_reconnect(EventArgs arg)
        {
            comm_status.GotKeepAlive = false;
        }

        public void keepalive_receive(EventArgs arg)
        {
        }
    }
}
