using System.IO;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.Win32;
using SoldeRa.Config;
using SoldeRa.Markup;
using Xunit;

namespace SoldeRa.Tests
{
    /// <summary>
    /// The settings add-in, started as the host starts it.
    /// </summary>
    public class ConfigTests
    {
        /// <summary>
        /// Folder returned by TestHost.install; configFile joins it to the config file name by
        /// plain concatenation.
        /// </summary>
        private string folder;

        /// <summary>
        /// Each call runs Launch again, so the ConfigUI returned shows the file as it stands at
        /// that moment.
        /// </summary>
        private ConfigUI launch()
        {
            new LaunchConfig().Launch(AddInHost.Current);
            return (ConfigUI)LaunchConfig.s_session.Properties["ConfigUI"];
        }

        private string configFile()
        {
            return File.ReadAllText(folder + AddInConfig.file_config);
        }

        private MediaCenterEnvironment environment()
        {
            return AddInHost.Current.MediaCenterEnvironment;
        }

        [Fact]
        public void OpeningWritesDefaultsOnFirstRunThenShowsTheFile()
        {
            folder = TestHost.install();
            ConfigUI ui = launch();

            Assert.Equal("resx://SoldeRa/SoldeRa.Resources/ConfigMain", LaunchConfig.s_session.Page);
            Assert.Contains("<pg_ipaddr value=\"192.168.1.1\" />", configFile());
            Assert.Equal("192.168.1.1", ui.PGIPAddr.IPAddress);
            // No dialog yet: the first launch writes the defaults without complaint, which also
            // makes Dialogs[0] further down the open error.
            Assert.Empty(environment().Dialogs);

            // Replacing the file with only two entries shows that the next launch takes its values
            // from the file rather than keeping the earlier ones.
            File.WriteAllText(folder + AddInConfig.file_config, "<xml><pg_ipaddr value=\"10.0.0.9\" /><read_remote_project value=\"False\" /></xml>");
            ui = launch();
            Assert.Equal("10.0.0.9", ui.PGIPAddr.IPAddress);
            Assert.False(ui.ReadRemoteProject.FieldData);

            // A folder that can't be written to, even by root, gives the defaults and says why.
            RegistryKey key = Registry.LocalMachine.CreateSubKey(AddInConfig.registry_path);
            key.SetValue("InstallDir", "/sys/");
            key.Flush();
            ui = launch();
            Assert.Equal("192.168.1.1", ui.PGIPAddr.IPAddress);
            Assert.Contains("Error while opening file", environment().Dialogs[0]);
        }

        [Fact]
        public void SavingWritesTheFileAndCloses()
        {
            folder = TestHost.install();
            ConfigUI ui = launch();
            ui.PGXMLPort.FieldData = "9000";
            // Ampersand, quotes and angle brackets are special in XML; the relaunch at the end
            // checks that they come back unchanged after saving.
            ui.PGUsername.FieldData = "Tom & \"Jerry\" <x>";

            ui.ButtonSaveItem.Invoke();

            Assert.Contains("<pg_xml_port value=\"9000\" />", configFile());
            // A dialog is kept as caption, colon and text, so this is the Configuration caption
            // with its message.
            Assert.Equal(new[] { "Configuration: Configuration saved." }, environment().Dialogs);
            Assert.True(AddInHost.Current.ApplicationContext.IsClosed);
            Assert.Equal("Tom & \"Jerry\" <x>", launch().PGUsername.FieldData);
        }

        [Fact]
        public void SavingInvalidFieldsShowsEveryErrorInOneDialogAndWritesNothing()
        {
            folder = TestHost.install();
            ConfigUI ui = launch();
            string before = configFile();
            // Three fields are broken at once, each by one rule: a three-part address, a password
            // under four characters and an out-of-range timeout, so the single dialog must name
            // all three.
            ui.PGIPAddr.IPAddress = "192.168.1";
            ui.PGPassword.FieldData = "ab";
            ui.PGXMLTimeout.FieldData = "99";

            ui.ButtonSaveItem.Invoke();

            string dialog = Assert.Single(environment().Dialogs);
            Assert.Contains("Field 'IP Address'", dialog);
            Assert.Contains("Field 'Password'", dialog);
            Assert.Contains("Field 'Keep Alive Timeout'", dialog);
            Assert.Equal(before, configFile());
            Assert.False(AddInHost.Current.ApplicationContext.IsClosed);
        }

        [Fact]
        public void ResetBringsBackTheSavedValues()
        {
            folder = TestHost.install();
            ConfigUI ui = launch();
            ui.PGUsername.FieldData = "someone";
            ui.ReadRemoteProject.FieldData = false;

            ui.ButtonResetItem.Invoke();

            Assert.Equal("admin", ui.PGUsername.FieldData);
            Assert.True(ui.ReadRemoteProject.FieldData);
        }

        [Fact]
        public void LeavingWithChangesSavesOnlyWhenAnsweredYes()
        {
            folder = TestHost.install();
            ConfigUI ui = launch();
            ui.PGXMLPort.FieldData = "9000";

            // Answer is still None, so the save question is shown but not accepted: the file keeps
            // 8888 while the application is closed anyway.
            ui.saveChanges();

            Assert.Equal(new[] { "Configuration: Save Changes?" }, environment().Dialogs);
            Assert.Contains("<pg_xml_port value=\"8888\" />", configFile());
            Assert.True(AddInHost.Current.ApplicationContext.IsClosed);

            // A new AddInHost becomes AddInHost.Current, giving a fresh dialog list, an open
            // application and an answer of Yes for the launch that follows.
            new AddInHost().MediaCenterEnvironment.Answer = DialogResult.Yes;
            ui = launch();
            ui.PGXMLPort.FieldData = "9000";
            ui.saveChanges();
            Assert.Contains("<pg_xml_port value=\"9000\" />", configFile());
        }

        [Fact]
        public void FirstRunFlagAndVersionComeFromTheRegistry()
        {
            folder = TestHost.install("false");
            RegistryKey key = Registry.LocalMachine.CreateSubKey(AddInConfig.registry_path);
            key.SetValue("Version", "2.0.1");
            key.Flush();

            ConfigUI ui = launch();
            Assert.False(ui.HasRunOnce);
            Assert.Equal("2.0.1", ui.VersionNo);

            // A ConfigUI made directly afterwards sees the flag set, so hasRunOnce keeps it beyond
            // this one object.
            ui.hasRunOnce(true);
            Assert.True(new ConfigUI().HasRunOnce);
        }

        [Fact]
        public void KnownIssuesAreListedLineByLine()
        {
            folder = TestHost.install();
            launch();
            KnownIssueReader reader = new KnownIssueReader();
            reader.readFile();
            // No known-issues file yet: the reader yields no issues and reports it through one
            // dialog, since the launch itself showed none.
            Assert.Equal(0, reader.Issues.Count);
            Assert.Single(environment().Dialogs);

            File.WriteAllText(folder + AddInConfig.file_knownissues, "first issue\nsecond issue\n");
            reader.readFile();
            Assert.Equal(2, reader.Issues.Count);
            Assert.Equal("second issue", reader.Issues[1]);
        }

        [Fact]
        public void RemoteInputPageGetsTheSettingsAndTheField()
        {
            folder = TestHost.install();
            ConfigUI ui = launch();

            // Passing the field opens the remote-input page with both the settings object and that
            // same field as page properties.
            ui.gotoRemoteInputPage(ui.PGUsername);

            Assert.Equal("resx://SoldeRa/SoldeRa.Resources/ConfigRemoteInput", LaunchConfig.s_session.Page);
            Assert.Same(ui, LaunchConfig.s_session.Properties["ConfigUI"]);
            Assert.Same(ui.PGUsername, LaunchConfig.s_session.Properties["ConfigTextField"]);
        }
    }
}
