/*
 * Monitors keepalive messages. A nested worker triggers a reconnect when two of its runs pass
 * without a keepalive arriving in between. The constructor wires this handler to the connection
 * daemon and socket handler events and forwards its own events to the socket handler. Connecting
 * starts the monitor only when a positive timeout is configured; disconnecting or stopping the
 * socket handler stops it. Each keepalive clears the monitor's pending reconnect, updates the
 * shared comm_status flags and passes time changes on to the XMLTimeHandler.
 */
using System;
using SoldeRa.Utilities;

namespace SoldeRa.Communication.Protocol.Handler
{
    public class KeepAliveProtocolHandler : AbstractProtocolHandler
    {
		public delegate void KeepAliveMonitorRunning(EventArgs arg);
		public delegate void KeepAliveReceived(EventArgs arg);

		public event KeepAliveMonitorRunning handler_monitorrunning;
		public event KeepAliveMonitorRunning handler_monitorstop;
		public event KeepAliveMonitorRunning handler_reconnect;
		public event KeepAliveReceived handler_receivedkeepalive;

		private KeepAliveMonitor keepalive_monitor;
		private XMLTimeHandler xmltime_handler;
        public KeepAliveProtocolHandler(XMLSocketHandler xmlsock_handler, XMLTimeHandler xmltime_handler)
            : base(xmlsock_handler)
        {
			this.xmltime_handler = xmltime_handler;

			keepalive_monitor = new KeepAliveMonitor(this, xmlsock_handler);

			// linking
			this.xmlsock_handler.conn_daemon.event_connected += new ConnectionDaemon.ConnectionEventHandler(this.socketConnected);
			this.xmlsock_handler.conn_daemon.event_disconnected += new ConnectionDaemon.ConnectionEventHandler(this.socketDisconnected);
			this.xmlsock_handler.handler_stoping += new XMLSocketHandler.XMLSocketHandlerCaller(this.eventSockHandleStop);
			this.handler_monitorrunning += new KeepAliveMonitorRunning(xmlsock_handler.keepalive_running);
			this.handler_monitorstop += new KeepAliveMonitorRunning(xmlsock_handler.keepalive_stop);
			this.handler_reconnect += new KeepAliveMonitorRunning(xmlsock_handler.keepalive_signal_reconnect);
			this.handler_receivedkeepalive += new KeepAliveReceived(xmlsock_handler.keepalive_receive);
        }
		private void eventSockHandleStop(EventArgs arg)
		{
			keepalive_monitor.stopWorker();
		}
		private void socketConnected(SocketEventArg event_arg)
		{
			// A timeout of zero or less disables the monitor, so no reconnects are ever triggered
			// by missing keepalives.
			if (xmlsock_handler.conf.pg_xml_timeout_secs > 0)
			{
				keepalive_monitor.startWorker();
			}
		}
		private void socketDisconnected(SocketEventArg arg)
		{
			keepalive_monitor.stopWorker();
		}

		/*
		 * overwrite function
		 * */
		protected override bool willProcess(string data)
		{
			// Only data beginning with "<ka" is claimed; the tag appearing later in the string
			// does not match.
			if (data.IndexOf("<ka") == 0)
			{
                return true;
			}
			return false;
		}

		public override void setWidget(SoldeRa.Widget.AbstractWidget widget)
		{
		}
		public override void process(string data)
		{
			xmlsock_handler.comm_status.GotKeepAlive = true;
            // The text is lowercased first, so later attribute lookups and the "cbustimechanged"
            // search match regardless of the sender's case.
            data = data.ToLower();
            // Clearing the monitor's reconnect flag here is what keeps the next monitor run from
            // restarting the connection.
            keepalive_monitor.keepalive_received();
			handler_receivedkeepalive(null);

			string cbus_connected = getPropValue(data, "cbus_connected");
			string cni_transparent = getPropValue(data, "cni_transparent");
			string version = getPropValue(data, "version");

			if (cbus_connected != null) {
				// Any value containing "1" counts as connected; "0" sets IsCBusNotConnected to
				// true, and a missing attribute leaves the flag unchanged.
				if (cbus_connected.IndexOf("1") >= 0) {
					xmlsock_handler.comm_status.IsCBusNotConnected = false;
				} else {
					xmlsock_handler.comm_status.IsCBusNotConnected = true;
				}
			}

			if (cni_transparent != null)
			{
				// Same rule as cbus_connected: a value with "1" sets transparent mode and a
				// missing attribute changes nothing.
				if (cni_transparent.IndexOf("1") >= 0)
				{
					xmlsock_handler.comm_status.IsCNITransparent = true;
				}
				else
				{
					xmlsock_handler.comm_status.IsCNITransparent = false;
				}
			}

			if (data.IndexOf("cbustimechanged") >= 0)
			{
				xmltime_handler.eventTimeChanged(data);
			}
		}
		/*
		 * keep alive monitor
		 * */
		private class KeepAliveMonitor : ThreadWorker
		{
			private XMLSocketHandler xmlsock_handler;
			private bool reconnect;

			private KeepAliveProtocolHandler keepalive_handler;

			private Object lock_obj = new Object();

			public KeepAliveMonitor(KeepAliveProtocolHandler keepalive_handler, XMLSocketHandler xmlsock_handler)
				: base(false)
			{
				this.keepalive_handler = keepalive_handler;
				this.xmlsock_handler = xmlsock_handler;
				// The configured timeout is in seconds, so 30 gives 30000 here.
				this.isleep = this.xmlsock_handler.conf.pg_xml_timeout_secs * 1000; // milliseconds
			}
			public void keepalive_received()
			{
				lock (lock_obj)
				{
					this.reconnect = false;
				}
			}
			public override void threadStarted()
			{
				// Resetting the flag on start means the first run after a start only arms the
				// check and never reconnects.
				this.reconnect = false;
			}
			public override void threadStopped()
			{
				keepalive_handler.handler_monitorstop(null);
			}
			public override void run()
			{
				keepalive_handler.handler_monitorrunning(null);
				if (stop)
				{
					this.sleep = false;
					return;
				}
				// The flag is still true only if no keepalive_received call came since the
				// previous run set it, so that gap triggers a restart of the connection daemon.
				if (!stop && this.reconnect)
				{
					xmlsock_handler.conn_daemon.startWorker();
					keepalive_handler.handler_reconnect(null);
				}
				lock (lock_obj)
				{
					// Arms the check for the next run; a keepalive arriving before then clears it
					// under the same lock.
					this.reconnect = true;
				}
			}
		} // end keepalivemonitor
    } // end class
} // end namespace
