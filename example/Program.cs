using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.Hosting;
using SoldeRa.Markup;

namespace Example
{
    /// <summary>
    /// Plays the host's part: makes the stand-in host, starts the add-in named on the command
    /// line ("config" or "main"), and ends it when Enter is pressed.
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
            Console.WriteLine("Press Enter to end the add-in.");
            Console.ReadLine();
            addin.Uninitialize();
            return 0;
        }
    }
}
