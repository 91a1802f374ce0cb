// Stand-in for the media-center host's add-in API (Microsoft.MediaCenter.Hosting): a plain
// stand-in that renders nothing. Pages and closes are printed and kept for a caller to read. A
// page is loaded from its resx:// uri as the host does: one that is missing, is not MCML with a UI
// of that name, or lacks a required property, is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.MediaCenter.UI;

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
            string name = source.Substring(source.LastIndexOf('/') + 1);
            XmlDocument page = new XmlDocument();
            page.Load(new MemoryStream((byte[])Resx.load(source)));
            XmlElement ui = (XmlElement)page.SelectSingleNode("/*[local-name()='Mcml']/*[local-name()='UI'][@Name='" + name + "']");
            if (ui == null)
            {
                throw new InvalidDataException(source + " is not MCML with a UI named " + name);
            }
            foreach (XmlElement property in ui.SelectNodes("*[local-name()='Properties']/*[@*='$Required']"))
            {
                if (!properties.ContainsKey(property.GetAttribute("Name")))
                {
                    throw new ArgumentException(source + " requires the property " + property.GetAttribute("Name"));
                }
            }
            Console.WriteLine("[host] page " + source + " loaded: UI " + name + " (" + string.Join(", ", properties.Keys) + ")");
            Page = source;
            Properties = properties;
        }
    }
}
