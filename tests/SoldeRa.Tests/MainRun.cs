using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Gateway;
using Microsoft.MediaCenter.Hosting;
using SoldeRa.Config;
using SoldeRa.Markup;
using SoldeRa.Utilities;
using Xunit;

namespace SoldeRa.Tests
{
    /// <summary>
    /// The main add-in started as the host starts it, against the stand-in gateway on 127.0.0.1
    /// with its sample project. The installer's part writes the config file, and the local
    /// project file when one is given.
    /// </summary>
    public class MainRun : IDisposable
    {
        private static int next_port = 18800;

        public string folder;
        public GatewayServer gateway;
        public LaunchMain main;

        public MainRun(bool remote_project = true, string password = "admin", int keepalive_secs = 1, int timeout_secs = 30, string project = null)
        {
            folder = TestHost.install();
            if (project != null)
            {
                File.WriteAllText(folder + AddInConfig.file_project, project);
            }
            int port = next_port++;
            File.WriteAllText(folder + AddInConfig.file_config, "<xml><pg_ipaddr value=\"127.0.0.1\" />"
                + "<pg_password value=\"" + password + "\" /><pg_xml_port value=\"" + port + "\" />"
                + "<pg_xml_timeout_secs value=\"" + timeout_secs + "\" /><read_remote_project value=\"" + remote_project + "\" /></xml>");
            gateway = new GatewayServer(port, 80, "admin", "admin", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "project.xml"), keepalive_secs);
            gateway.start();
            main = new LaunchMain();
            main.Initialize(null, null);
            main.Launch(AddInHost.Current);
        }

        public T page<T>(string key)
        {
            return (T)LaunchMain.s_session.Properties[key];
        }

        /// <summary>
        /// Adds a device that a caller made to one of the program's widgets, and hands the
        /// widgets the program's protocol.
        /// </summary>
        public void join(SoldeRa.Widget.AbstractWidget widget, object device)
        {
            widget.addDevice(device);
            main.widget_list.setProtocol(main.protocol);
        }

        public bool gatewayReceived(string text)
        {
            return Array.Exists(gateway.received(), message => message.Contains(text));
        }

        /// <summary>
        /// Waits until the gateway served the add-in's authentication.
        /// </summary>
        public void waitForAuth()
        {
            waitFor(() => gatewayReceived("<cbus_auth_cmd"));
            Thread.Sleep(100);
        }

        /// <summary>
        /// Polls for up to ten seconds, then asserts.
        /// </summary>
        public static void waitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// A click that comes while the device's previous click is still being sent is dropped, as
        /// the program means it; this waits until the click worker, the field named, has ended.
        /// </summary>
        public static void waitForClickSent(object device, Type declaring_type, string worker_field)
        {
            ThreadWorker worker = (ThreadWorker)declaring_type.GetField(worker_field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(device);
            waitFor(() => !worker.isRunning());
        }

        public void Dispose()
        {
            main.Uninitialize();
            gateway.stop();
        }
    }
}
