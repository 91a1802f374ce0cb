using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using SoldeRa.Markup;

namespace Example
{
    /// <summary>
    /// Plays the host's part: makes the stand-in host, starts the add-in named on the command
    /// line ("config" or "main"), prints the page's changes, and ends it when Enter is pressed.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 || (args[0] != "config" && args[0] != "main"))
            {
                Console.WriteLine("usage: Example.exe config|main");
                return 1;
            }
            AddInHost host = new AddInHost();
            IAddInModule addin = (args[0] == "config") ? (IAddInModule)new LaunchConfig() : new LaunchMain();
            addin.Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
            ((IAddInEntryPoint)addin).Launch(host);

            // What the page would show as it changes, such as the link's state and the time.
            HistoryOrientedPageSession session = (args[0] == "config") ? LaunchConfig.s_session : LaunchMain.s_session;
            foreach (KeyValuePair<string, object> property in session.Properties)
            {
                string name = property.Key;
                ModelItem item = property.Value as ModelItem;
                if (item != null)
                {
                    item.PropertyChanged += (sender, changed) => Console.WriteLine("[host] " + name + "." + changed.PropertyName + " = "
                        + sender.GetType().GetProperty(changed.PropertyName).GetValue(sender, null));
                }
            }
            Console.WriteLine("Press Enter to end the add-in.");
            Console.ReadLine();
            addin.Uninitialize();
            return 0;
        }
    }
}
