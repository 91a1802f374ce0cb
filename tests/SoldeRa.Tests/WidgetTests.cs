using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SoldeRa.Widget;
using Xunit;

namespace SoldeRa.Tests
{
    /// <summary>
    /// Each widget job through the main add-in's widget list, against the stand-in gateway: a
    /// widget changes when the gateway's reply comes back.
    /// </summary>
    public class WidgetTests
    {
        private const int lighting_app = 0x38;
        private const int network = 254;

        /// <summary>
        /// Gives a relay-based device the lighting application, the network and its group address,
        /// and returns the same object so it can be used inline.
        /// </summary>
        private static T device<T>(T relay, int group_address) where T : BasicRelay
        {
            relay.app_no = lighting_app;
            relay.network = network;
            relay.group_address = group_address;
            return relay;
        }

        [Fact]
        public void RelaysFollowTheLevelsTheGatewayReports()
        {
            using (MainRun run = new MainRun())
            {
                Relay relay = device(new Relay(), 12);
                Preset preset = device(new Preset(), 13);
                preset.level_preset = 128;
                Relay2State two_state = device(new Relay2State(), 14);
                run.join(run.main.widget_list.Lighting, relay);
                run.join(run.main.widget_list.Lighting, preset);
                run.join(run.main.widget_list.Lighting, two_state);
                // Commands are only served after authentication, so the clicks wait for it.
                run.waitForAuth();

                // A click toggles the relay: the first turns it on, and the second, once the first
                // send has ended, turns it off.
                relay.Invoke();
                MainRun.waitFor(() => relay.IsActive);
                MainRun.waitForClickSent(relay, typeof(BasicRelay), "worker_setlevel");
                relay.Invoke();
                MainRun.waitFor(() => !relay.IsActive);

                // The preset counts as active while its group is at its preset level of 128; a
                // level of 255 set through the gateway makes it inactive.
                preset.Invoke();
                MainRun.waitFor(() => preset.IsActive);
                run.main.protocol.setLevel(lighting_app, network, 13, 255, 0);
                MainRun.waitFor(() => !preset.IsActive);

                // The two-state relay starts with the off image and shows the on image after a
                // click.
                Assert.EndsWith("/off", two_state.Image.Uri);
                two_state.Invoke();
                MainRun.waitFor(() => two_state.Image.Uri.EndsWith("/on"));
            }
        }

        [Fact]
        public void ARelayShowsItsShippedIconElseTheBulb()
        {
            // The image depends only on the icon, so no gateway is needed here.
            Relay relay = new Relay();
            relay.icon = "on";
            Assert.EndsWith("/on", relay.Image.Uri);
            relay.icon = "lamp";
            // An icon name without a shipped image falls back to the bulb.
            Assert.EndsWith("/bulb", relay.Image.Uri);
        }

        [Fact]
        public void LevelRepliesReachEveryDeviceTheyName()
        {
            using (MainRun run = new MainRun())
            {
                run.waitForAuth();
                // The levels are stored at the gateway before the devices exist, so the devices
                // can only learn them from a later reply.
                run.main.protocol.setLevel(lighting_app, network, 12, 255, 0);
                run.main.protocol.setLevel(lighting_app, network, 14, 128, 0);
                // Waiting for the second store ensures both levels are at the gateway first.
                MainRun.waitFor(() => run.gatewayReceived("addresses=\"14\""));
                Relay relay = device(new Relay(), 12);
                Preset preset = device(new Preset(), 14);
                preset.level_preset = 128;
                Relay trigger = device(new Relay(), 5);
                // This relay uses application 0xca instead of lighting, on group 5.
                trigger.app_no = 0xca;
                run.join(run.main.widget_list.Lighting, relay);
                run.join(run.main.widget_list.Lighting, preset);
                run.join(run.main.widget_list.Lighting, trigger);

                // One reply lists every stored address of the application.
                run.main.protocol.getLevels(lighting_app);
                // That single reply makes both the relay at 255 and the preset at 128 active.
                MainRun.waitFor(() => relay.IsActive && preset.IsActive);

                // Trigger replies carry hex addresses and levels.
                run.main.protocol.setTrigger(network, 5, 255);
                // The device's level becomes 255 only once the trigger reply for group 5 is
                // parsed.
                MainRun.waitFor(() => trigger.level == 255);
            }
        }

        [Fact]
        public void TimerPulsesAndASecondClickCancels()
        {
            using (MainRun run = new MainRun())
            {
                TimerWidget timer = device(new TimerWidget(), 20);
                // A pulse to full level lasting 1 second.
                timer.level_target = 255;
                timer.duration = 1;
                run.join(run.main.widget_list.Lighting, timer);
                run.waitForAuth();

                timer.Invoke();
                // The timer runs at 255 and then, with no further command, ends back at level 0.
                MainRun.waitFor(() => timer.IsTimerRunning && timer.level == 255);
                MainRun.waitFor(() => !timer.IsTimerRunning && timer.level == 0);
                // The pulse command carries the widget's duration.
                Assert.Contains("duration=\"1\"", Array.Find(run.gateway.received(), message => message.Contains("cbusPulse")));

                timer.duration = 8;
                // This is an 8-second pulse, so an end within 5 seconds below can only come from
                // the second click cancelling it.
                timer.Invoke();
                MainRun.waitFor(() => timer.IsTimerRunning && timer.level == 255);
                // The cancelling click has to wait until the first click's send has finished.
                MainRun.waitForClickSent(timer, typeof(BasicRelay), "worker_setlevel");
                Stopwatch watch = Stopwatch.StartNew();
                timer.Invoke();
                MainRun.waitFor(() => !timer.IsTimerRunning && timer.level == 0);
                Assert.True(watch.ElapsedMilliseconds < 5000);
            }
        }

        [Fact]
        public void DimmerDisplayStepsToTheReportedLevel()
        {
            using (MainRun run = new MainRun())
            {
                TimerWidget dimmer = device(new TimerWidget(), 21);
                List<int> shown = new List<int>();
                // The lock guards the list, which the handler fills while the test thread reads
                // it.
                dimmer.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == "LightingLevelPercent")
                    {
                        lock (shown) { shown.Add(dimmer.LightingLevelPercent); }
                    }
                };
                run.join(run.main.widget_list.Lighting, dimmer);
                run.waitForAuth();

                run.main.protocol.setLevel(lighting_app, network, 21, 128, 1);

                // The handler records each LightingLevelPercent change. Once
                // DelayLightingLevelPercent reaches 50 (128 of 255), the display must have passed
                // through exactly 10, 20, 30, 40 and 50.
                MainRun.waitFor(() => dimmer.DelayLightingLevelPercent == 50);
                lock (shown)
                {
                    Assert.Equal(new[] { 10, 20, 30, 40, 50 }, shown);
                }
            }
        }

        [Fact]
        public void AudioStepsAfterTheDelayAndSelectsSources()
        {
            using (MainRun run = new MainRun())
            {
                // Two sources, each with its number; index 1 is Radio with number 2.
                MRADevice audio = new MRADevice(run.main.widget_list.Lighting, new List<string> { "CD", "Radio" }, new List<int> { 1, 2 });
                audio.AppNo = lighting_app;
                audio.Network = network;
                audio.MRAVolume.group_address = 30;
                audio.MRASourceGroup.group_address = 33;
                // Volume steps by 10 percent, with a dimming delay of 1 before anything is sent.
                audio.setIncrement(10);
                audio.setDimmingDelay(1);
                run.main.widget_list.setProtocol(run.main.protocol);
                run.waitForAuth();

                audio.MRAVolume.dimmUp();
                // The delayed percent moves at once, while the command is held back.
                Assert.Equal(10, audio.MRAVolume.DelayLightingLevelPercent);
                Thread.Sleep(300);
                // 300 ms into the delay, nothing has been sent for group 30.
                Assert.False(run.gatewayReceived("addresses=\"30\""));
                MainRun.waitFor(() => audio.MRAVolume.LightingLevelPercent == 10);
                // 10% of 255 is 25.5, which is sent rounded as 26.
                Assert.True(run.gatewayReceived("addresses=\"30\" levels=\"26\""));

                ((MRASource)audio.MRASourceGroup.ArrayMRASource[1]).Invoke();
                // Clicking the second source selects Radio once the reply is handled.
                MainRun.waitFor(() => audio.MRASourceGroup.SelectedSource == "Radio");
            }
        }

        private static HVACDeviceSingle airConditioner(MainRun run)
        {
            // Built from the add-in's config, on zone group 1, with the zone at index 1 of the
            // device's zone list.
            HVACDeviceSingle device = new HVACDeviceSingle(run.main.config);
            device.network = network;
            device.zone_group = 1;
            device.the_zone = device.lst_zones[1];
            run.join(run.main.widget_list.HVAC, device);
            run.waitForAuth();
            return device;
        }

        [Fact]
        public void AirConditioningPowersOnThenOff()
        {
            using (MainRun run = new MainRun())
            {
                HVACDeviceSingle device = airConditioner(run);

                // A click powers the unit on; after the worker ends, a second click powers it off.
                device.Invoke();
                MainRun.waitFor(() => device.IsPowerOn);
                // The HVAC click worker is the field named worker, declared on HVACDevice.
                MainRun.waitForClickSent(device, typeof(HVACDevice), "worker");
                device.Invoke();
                MainRun.waitFor(() => !device.IsPowerOn);
            }
        }

        [Fact]
        public void AirConditioningSetpointStepSendsTheModeAndTheZoneShowsItsTemperature()
        {
            using (MainRun run = new MainRun())
            {
                HVACDeviceSingle device = airConditioner(run);
                HVACZone zone = device.the_zone;

                // Choosing mode 1 sets the zone's mode and marks the zone updated, and its
                // setpoint starts at "10".
                device.createMode(1).Invoke();
                MainRun.waitFor(() => zone.Mode.ModeId == 1 && zone.flag_updated);
                Assert.Equal("10", zone.Mode.SetPoint.SetPointValue);

                zone.Mode.SetPoint.stepUp();
                // The step shows at once. The command sent names zone 2 for the zone taken from
                // index 1, with temp 2816, which is 11 × 256.
                Assert.Equal("11", zone.Mode.SetPoint.SetPointValue);
                MainRun.waitFor(() => run.gatewayReceived("zone_list=\"2\" hvac_mode=\"1\" hvac_type=\"3\" temp=\"2816\""));

                // Refreshing zone group 1 reads back 11 for that zone, while the zone at index 2
                // keeps temperature 0.
                run.main.protocol.refreshAirCon(network, new List<int> { 1 });
                MainRun.waitFor(() => zone.Temperature == 11);
                Assert.Equal(0, device.lst_zones[2].Temperature);
            }
        }

        [Fact]
        public void ShutterButtonsSendTheirSelectorsAndACurtainButtonCycles()
        {
            using (MainRun run = new MainRun())
            {
                ShutterRelayDevice shutter = new ShutterRelayDevice();
                // The shutter is on application 0xca, group 5, with three buttons.
                shutter.app_no = 0xca;
                shutter.network = network;
                shutter.ga = 5;
                shutter.noofbuttons = 3;
                shutter.createButton("Open", "Stop", "Close");
                run.join(run.main.widget_list.Lighting, shutter);

                CurtainControlDevice curtain = new CurtainControlDevice(run.main.widget_list.Lighting);
                curtain.app_no = lighting_app;
                curtain.network = network;
                curtain.upga.group_address = 40;
                curtain.downga.group_address = 41;
                // A single button serves both the up group 40 and the down group 41.
                curtain.noofbuttons = 1;
                curtain.createButton("Up", "Stop", "Down");
                run.main.widget_list.setProtocol(run.main.protocol);
                run.waitForAuth();

                for (int i = 0; i < 3; i++)
                {
                    ((ShutterRelayButton)shutter.ArrayButtons[i]).Invoke();
                }
                // The three buttons send levels 0, 255 and 5 to group 5. The level-0 message is
                // awaited, and the other two are then expected to be there already.
                MainRun.waitFor(() => run.gatewayReceived("addresses=\"5\" levels=\"0\""));
                Assert.True(run.gatewayReceived("addresses=\"5\" levels=\"255\""));
                Assert.True(run.gatewayReceived("addresses=\"5\" levels=\"5\""));

                Curtain1Button button = (Curtain1Button)curtain.ArrayButtons[0];
                Assert.Equal("Up", button.Label);
                // Each click moves the single button's label through Up, Stop, Down, Stop and back
                // to Up, and each label is awaited before the next click.
                foreach (string label in new[] { "Stop", "Down", "Stop", "Up" })
                {
                    button.Invoke();
                    MainRun.waitFor(() => button.Label == label);
                }
            }
        }
    }
}
