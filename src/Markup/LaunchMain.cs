/*
 * Starts the add-in. Launch keeps the host and a new page session in static fields, reads the
 * configuration, and builds the socket handler, the protocol over it, the widgets and two empty
 * menus. It then wires five protocol handlers to the socket and the widgets. It shows the main
 * page with those objects as its properties and only then starts the socket. Each time the
 * connection daemon reports a link, socketConnected authenticates, loads the project from the
 * gateway or from a local file, and asks every handler for the current state. Uninitialize stops
 * the socket if Launch ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using SoldeRa.Communication;
using SoldeRa.Communication.Protocol;
using SoldeRa.Communication.Protocol.Handler;
using SoldeRa.Config;

namespace SoldeRa.Markup
{
    /// <summary>
    /// Start of the main add-in: joins the link to the gateway, the protocol handlers, the
    /// widgets and the menus, and shows the main page.
    /// </summary>
    public class LaunchMain : IAddInModule, IAddInEntryPoint
    {
        /// <summary>
        /// Static so other code can reach the host; readLocalProject uses it for its error dialog.
        /// </summary>
        public static AddInHost s_host;
        public static HistoryOrientedPageSession s_session;

        public AddInConfig config;
        public XMLSocketHandler xmlsock_handler;
        public GenericProtocol protocol;
        public WidgetList widget_list;

        private List<AbstractProtocolHandler> list_handler = new List<AbstractProtocolHandler>();
        private ProjectProtocolHandler project_handler;

        /// <summary>
        /// Nothing is set up here; all of it happens in Launch.
        /// </summary>
        public void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo)
        {
        }

        public void Uninitialize()
        {
            // Null when Launch never ran.
            if (xmlsock_handler != null)
            {
                xmlsock_handler.stop();
            }
        }

        public void Launch(AddInHost host)
        {
            s_host = host;
            s_session = new HistoryOrientedPageSession();

            config = new AddInConfig();
            config.readConfigFile();

            xmlsock_handler = new XMLSocketHandler(config);
            protocol = new GenericProtocol(xmlsock_handler);
            XMLTimeHandler xmltime_handler = new XMLTimeHandler();
            widget_list = new WidgetList();
            CategoryItem locations = new CategoryItem();
            CategoryItem function_groups = new CategoryItem();

            // Kept in its own field too, so readLocalProject can hand it a file. It gets the same
            // two menu objects that the main page receives as Locations and FunctionGroups.
            project_handler = new ProjectProtocolHandler(xmlsock_handler, widget_list, config, locations, function_groups);
            list_handler.Add(new KeepAliveProtocolHandler(xmlsock_handler, xmltime_handler));
            list_handler.Add(new SystemIOProtocolHandler(xmlsock_handler));
            list_handler.Add(new LightingProtocolHandler(xmlsock_handler));
            list_handler.Add(new HVACProtocolHandler(xmlsock_handler));
            list_handler.Add(project_handler);
            for (int i = 0; i < list_handler.Count; i++)
            {
                list_handler[i].setWidget(widget_list.Lighting);
                list_handler[i].setWidget(widget_list.HVAC);
                list_handler[i].setWidget(widget_list.SystemIO);
            }
            widget_list.setProtocol(protocol);

            // Subscribed before the start at the end of Launch, so the handler is in place for the
            // first link.
            xmlsock_handler.conn_daemon.event_connected += new ConnectionDaemon.ConnectionEventHandler(this.socketConnected);

            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties["Locations"] = locations;
            properties["FunctionGroups"] = function_groups;
            properties["CommStatus"] = xmlsock_handler.comm_status;
            properties["Time"] = xmltime_handler;
            properties["WidgetList"] = widget_list;
            s_session.GoToPage("resx://SoldeRa/SoldeRa.Resources/MainPage", properties);

            xmlsock_handler.start();
        }

        /// <summary>
        /// On each new link: authenticate, read the project, then ask for the current state.
        /// </summary>
        private void socketConnected(SocketEventArg event_arg)
        {
            Boolean is_ok;
            // The key is sent only when the configuration reports it valid; the project and status
            // requests go out either way.
            string key = config.getProjectorKey(out is_ok);
            if (is_ok)
            {
                protocol.sendAuthKey(key);
            }

            if (config.read_remote_project)
            {
                protocol.requestProjectXML();
            }
            else
            {
                readLocalProject();
            }

            // Runs after the project request or the local parse, over all five handlers in the
            // order they were added.
            for (int i = 0; i < list_handler.Count; i++)
            {
                list_handler[i].getCurrentStatus();
            }
        }

        private void readLocalProject()
        {
            try
            {
                // The two parts are joined with no separator, so install_path must end with one.
                project_handler.parseProject(File.ReadAllText(AddInConfig.install_path + AddInConfig.file_project));
            }
            catch (IOException exception)
            {
                s_host.MediaCenterEnvironment.Dialog("exception: " + exception.Message, "error while reading project file", DialogButtons.Ok, 0, true);
            }
        }
    }
}
