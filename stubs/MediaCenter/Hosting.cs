// Stand-in for the media-center host's add-in API (Microsoft.MediaCenter.Hosting): a plain
// stand-in that renders nothing. Pages and closes are printed and kept for a caller to read.
using System;
using System.Collections.Generic;

namespace Microsoft.MediaCenter.Hosting
{
    public interface IAddInModule
    {
        void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo);
        void Uninitialize();
    }

    public interface IAddInEntryPoint
    {
        void Launch(AddInHost host);
    }

    /// <summary>
    /// The host that runs an add-in. Making one makes it the current host.
    /// </summary>
    public class AddInHost
    {
        public AddInHost()
        {
            MediaCenterEnvironment = new MediaCenterEnvironment();
            ApplicationContext = new ApplicationContext();
            Current = this;
        }

        public static AddInHost Current { get; private set; }

        public MediaCenterEnvironment MediaCenterEnvironment { get; private set; }

        public ApplicationContext ApplicationContext { get; private set; }
    }

    public class ApplicationContext
    {
        public bool IsClosed { get; private set; }

        public void CloseApplication()
        {
            Console.WriteLine("[host] application closed");
            IsClosed = true;
        }
    }

    public class HistoryOrientedPageSession
    {
        public string Page { get; private set; }

        public IDictionary<string, object> Properties { get; private set; }

        public void GoToPage(string source, IDictionary<string, object> properties)
        {
            Console.WriteLine("[host] page " + source + " (" + string.Join(", ", properties.Keys) + ")");
            Page = source;
            Properties = properties;
        }
    }
}
