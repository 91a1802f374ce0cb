using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using SoldeRa.Communication;
using SoldeRa.Communication.Protocol;
using SoldeRa.Markup;
using SoldeRa.Widget;
using Xunit;

namespace SoldeRa.Tests
{
    /// <summary>
    /// The main add-in's link to the gateway and its project.
    /// </summary>
    public class MainTests
    {
        [Fact]
        public void RemoteProjectBecomesCrossLinkedMenus()
        {
            using (MainRun run = new MainRun())
            {
                CategoryItem locations = run.page<CategoryItem>("Locations");
                CategoryItem function_groups = run.page<CategoryItem>("FunctionGroups");
                Assert.Equal("resx://SoldeRa/SoldeRa.Resources/MainPage", LaunchMain.s_session.Page);

                // The menus fill asynchronously, so function groups are awaited first; once they
                // are there, the locations count is asserted directly.
                MainRun.waitFor(() => function_groups.ArrayMenu.Count == 2);
                Assert.Equal(3, locations.ArrayMenu.Count);
                LocationMenu kids_room = (LocationMenu)locations.ArrayMenu[1];
                Assert.Equal("Kid's Room", kids_room.Name);
                // Each menu's sub list holds one entry more than the other category has items.
                // Kid's Room lists the 2 function groups plus one, and the first group lists the 3
                // locations plus one.
                Assert.Equal(3, kids_room.ArraySub.Count);
                Assert.Equal(4, ((FunctionMenu)function_groups.ArrayMenu[0]).ArraySub.Count);
            }
        }

        [Fact]
        public void LocalProjectIsReadWhenNotReadRemotely()
        {
            // The config turns off remote reading, so the project written into the install folder
            // is the one parsed.
            using (MainRun run = new MainRun(remote_project: false, project: "<Locations><Location id=\"4\" Name=\"Garage\" /></Locations>"))
            {
                CategoryItem locations = run.page<CategoryItem>("Locations");

                MainRun.waitFor(() => locations.ArrayMenu.Count == 1);
                Assert.Equal("Garage", ((LocationMenu)locations.ArrayMenu[0]).Name);
                // No project request reached the gateway, so the local file filled the menu.
                Assert.False(run.gatewayReceived("<project-file-request/>"));
            }
        }

        [Fact]
        public void CommandsAreServedOnlyAfterAuthentication()
        {
            using (MainRun run = new MainRun())
            {
                run.waitForAuth();
                // A culture with a decimal comma still sends the value with a point.
                CultureInfo culture = CultureInfo.CurrentCulture;
                // Under de-DE, 21.5 would format as "21,5". The old culture is put back straight
                // after the call, so later steps run under it.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                run.main.protocol.setUserSystemIOReal(3, 21.5, 1);
                CultureInfo.CurrentCulture = culture;
                MainRun.waitFor(() => run.gatewayReceived("cbusSetUserSystemIOReal"));

                // A value shown by a system IO widget is the one the gateway stored.
                SystemIOReal usio = new SystemIOReal();
                usio.usio_var = 3;
                run.main.widget_list.SystemIO.addDevice(usio);
                run.main.widget_list.setProtocol(run.main.protocol);
                usio.getStatus();
                // The gateway keeps the value sent, and a system IO widget with the same index
                // reads it back with two decimals.
                MainRun.waitFor(() => usio.Value == "21.50");

                // Replies are matched by index alone, and a string value keeps its case.
                run.main.protocol.setUserSystemIOStr(3, "Door Open", 1);
                // The string goes to the same index 3, and the real-valued widget shows it, so a
                // reply is matched on its index whatever the value's type.
                MainRun.waitFor(() => usio.Value == "Door Open");
            }

            // With a wrong password the add-in still asks for the project, but the gateway never
            // records an authentication command and the location menu stays empty.
            using (MainRun run = new MainRun(password: "wrong"))
            {
                MainRun.waitFor(() => run.gatewayReceived("<project-file-request/>"));
                // Gives a late authentication or project reply time to show up before the negative
                // assertions run.
                Thread.Sleep(500);
                Assert.False(run.gatewayReceived("<cbus_auth_cmd"));
                Assert.Equal(0, run.page<CategoryItem>("Locations").ArrayMenu.Count);
            }
        }

        [Fact]
        public void EveryProtocolCommandReachesTheGateway()
        {
            using (MainRun run = new MainRun())
            {
                run.waitForAuth();
                GenericProtocol protocol = run.main.protocol;
                protocol.getLevels("0x38");
                protocol.pulse(0x38, 254, 7, 255, 0, 1, 0);
                protocol.getTriggerStates();
                protocol.setScene(0xca, 2);
                protocol.nudgeScene(0xca, 2, 10);
                protocol.setHVACMode(254, 1, 2, 1, 3, 5632, 0x50, 0, 42);
                protocol.setZoneGroup(254, 1, 1);
                protocol.getSecurityArmedStatus();
                protocol.getSecurityStatuses();
                protocol.getSecurityZoneStates(new List<int> { 1, 16 });
                protocol.emulateSecurityKeypad(254, "5");
                protocol.armSecuritySystem(254, "away");
                protocol.setUserSystemIOInt(1, 4, 1);
                protocol.getUserSystemIOInt(1, 1);
                protocol.setUserSystemIOStr(2, "a & b", 1);
                protocol.getUserSystemIOStr(2, 1);
                protocol.setUserSystemIOBool(4, true, 1);
                protocol.getUserSystemIOBool(4, 1);

                // Only the last command issued is awaited. The loop then expects the earlier ones
                // to be recorded already, which relies on them being received in the order sent.
                MainRun.waitFor(() => run.gatewayReceived("cbusGetUserSystemIOBool"));
                // Most entries are command names, but two are attribute texts: the zone list {1,
                // 16} goes out as "0x1,0x10", and "a & b" arrives XML-escaped.
                foreach (string command in new[] { "cbusGetLevel", "cbusPulse", "cbusGetTriggerStates", "cbusSetScene", "cbusNudgeScene",
                    "cbusSetHVACMode", "cbusSetZoneGroup", "cbusSecGetArmedStatus", "cbusSecGetStatuses",
                    "zone_number=\"0x1,0x10\"", "cbusSecEmulateKeypad", "cbusSecArmSystem", "cbusSetUserSystemIOInt",
                    "cbusGetUserSystemIOInt", "value=\"a &amp; b\"", "cbusGetUserSystemIOStr", "cbusSetUserSystemIOBool" })
                {
                    Assert.True(run.gatewayReceived(command), command);
                }
            }
        }

        [Fact]
        public void KeepAlivesShowTheLinkAndTheGatewayTime()
        {
            using (MainRun run = new MainRun())
            {
                CommStatus comm_status = run.page<CommStatus>("CommStatus");
                XMLTimeHandler time = run.page<XMLTimeHandler>("Time");

                // The keep-alive shows the link before it shows the time.
                MainRun.waitFor(() => comm_status.GotKeepAlive && time.Time.Length > 0);
                // The gateway time is shown as two-digit hours and minutes.
                Assert.Matches(new Regex("^[0-2][0-9]:[0-5][0-9]$"), time.Time);
                Assert.False(comm_status.IsCBusNotConnected);
            }
        }

        [Fact]
        public void LinkIsRebuiltWhenKeepAlivesStop()
        {
            // The gateway is started with keep-alive seconds 0 and the add-in's timeout is 1
            // second; the test expects the add-in to reconnect.
            using (MainRun run = new MainRun(keepalive_secs: 0, timeout_secs: 1))
            {
                // A second connection shows that the add-in opened the link again.
                MainRun.waitFor(() => run.gateway.Connections >= 2);
                // After reconnecting, the project is requested again and the locations menu holds
                // the 3 locations.
                MainRun.waitFor(() => run.gatewayReceived("<project-file-request/>") && run.page<CategoryItem>("Locations").ArrayMenu.Count == 3);
                // The link status reflects that no keep-alive arrived.
                Assert.False(run.page<CommStatus>("CommStatus").GotKeepAlive);
            }
        }
    }
}
