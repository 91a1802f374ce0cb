/*
 * Runs one connection cycle as a ThreadWorker job. It first closes a link that is still open and
 * raises event_disconnected. Then it retries connect to the configured address until it succeeds,
 * the worker's stop flag is set, or the try limit is reached. event_connected is raised only after
 * a successful connect while not stopping. The socket handler starts and stops its reader from
 * these two events.
 */
using System;
using System.Threading;
using SoldeRa.Utilities;

namespace SoldeRa.Communication
{
    public class SocketEventArg : EventArgs
    {
    }

    /// <summary>
    /// Each run closes an open link, then connects to the gateway, up to pg_xml_reconnect_tries
    /// tries (0: no limit) pg_xml_reconnect_secs apart.
    /// </summary>
    public class ConnectionDaemon : ThreadWorker
    {
        public delegate void ConnectionEventHandler(SocketEventArg event_arg);
        public event ConnectionEventHandler event_connected;
        public event ConnectionEventHandler event_disconnected;

        private XMLSocketHandler xmlsock_handler;

        public ConnectionDaemon(XMLSocketHandler xmlsock_handler)
            : base(true)
        {
            this.xmlsock_handler = xmlsock_handler;
        }

        public override void threadStarted()
        {
        }

        public override void threadStopped()
        {
        }

        public override void run()
        {
            XMLSocket socket = xmlsock_handler.socket;
            if (socket.isConnected())
            {
                socket.close();
                if (event_disconnected != null)
                {
                    event_disconnected(new SocketEventArg());
                }
            }
            int tries = 0;
            while (!stop && !socket.connect(xmlsock_handler.conf.pg_ipaddr, xmlsock_handler.conf.pg_xml_port))
            {
                tries++;
                // With pg_xml_reconnect_tries 3, failures raise tries to 1, 2 and 3, and the third
                // failure returns with no sleep and no event. With 0 or less, this test never
                // fires and retries go on until stop.
                if (xmlsock_handler.conf.pg_xml_reconnect_tries > 0 && tries >= xmlsock_handler.conf.pg_xml_reconnect_tries)
                {
                    return;
                }
                // The setting is in seconds, so 5 sleeps 5000 ms. A stop is noticed only after the
                // sleep ends.
                Thread.Sleep(xmlsock_handler.conf.pg_xml_reconnect_secs * 1000);
            }
            // Checked again because a stop during a connect that then succeeds leaves the loop
            // with the socket open, yet no event is raised and no reader starts.
            if (!stop && event_connected != null)
            {
                event_connected(new SocketEventArg());
            }
        }
    }
}
