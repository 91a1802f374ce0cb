using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.Hosting;

namespace SoldeRa.Markup
{
    /// <summary>
    /// Start of the settings add-in.
    /// </summary>
    public class LaunchConfig : IAddInModule, IAddInEntryPoint
    {
        public static AddInHost s_host;
        public static HistoryOrientedPageSession s_session;

        public void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo)
        {
        }

        public void Uninitialize()
        {
        }

        /// <summary>
        /// Reads the settings (written with defaults on first run) and shows them.
        /// </summary>
        public void Launch(AddInHost host)
        {
            s_host = host;
            s_session = new HistoryOrientedPageSession();

            ConfigUI config_ui = new ConfigUI();
            config_ui.readConfig();

            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties["ConfigUI"] = config_ui;
            s_session.GoToPage("resx://SoldeRa/SoldeRa.Resources/ConfigMain", properties);
        }
    }
}
