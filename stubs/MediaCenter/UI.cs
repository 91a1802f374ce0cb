// Stand-in for the media-center host's UI API (Microsoft.MediaCenter.UI): a plain stand-in that
// renders nothing. Change notices go to a public event, deferred calls run at once. A resx://
// picture is looked up in its assembly's resources as the host does: a missing one throws.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Microsoft.MediaCenter.UI
{
    /// <summary>
    /// Base of every bindable object. PropertyChanged lets a caller watch the change notices.
    /// </summary>
    public class ModelItem
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Description { get; set; }

        protected void FirePropertyChanged(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }
    }

    /// <summary>
    /// A clickable item: Invoke stands for the user's click.
    /// </summary>
    public class Command : ModelItem
    {
        public event EventHandler Invoked;

        public void Invoke()
        {
            EventHandler handler = Invoked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class ListDataSet
    {
        private List<object> items = new List<object>();

        public void Add(object item)
        {
            lock (items)
            {
                items.Add(item);
            }
        }

        public void Clear()
        {
            lock (items)
            {
                items.Clear();
            }
        }

        public int Count
        {
            get { lock (items) { return items.Count; } }
        }

        public object this[int index]
        {
            get { lock (items) { return items[index]; } }
        }
    }

    public class ArrayListDataSet : ListDataSet
    {
    }

    /// <summary>
    /// Keeps the uri of the picture. A resx:// picture must be in its assembly's resources.
    /// </summary>
    public class Image
    {
        public Image(string uri)
        {
            if (uri.StartsWith(Resx.Scheme))
            {
                Resx.load(uri);
            }
            Uri = uri;
        }

        public string Uri { get; private set; }
    }

    public delegate void DeferredHandler(object args);

    public static class Application
    {
        /// <summary>
        /// There is no UI thread here: the handler runs at once on the caller's thread.
        /// </summary>
        public static void DeferredInvoke(DeferredHandler handler)
        {
            handler(null);
        }
    }

    /// <summary>
    /// Resolves resx://ASSEMBLY/CONTAINER/NAME to the resource NAME of the container CONTAINER in
    /// the assembly ASSEMBLY, as the host does; throws when any of them is missing.
    /// </summary>
    internal static class Resx
    {
        public const string Scheme = "resx://";

        public static object load(string uri)
        {
            string[] parts = uri.StartsWith(Scheme) ? uri.Substring(Scheme.Length).Split('/') : new string[0];
            if (parts.Length != 3)
            {
                throw new ArgumentException("not a resx://ASSEMBLY/CONTAINER/NAME uri: " + uri);
            }
            object resource = new ResourceManager(parts[1], Assembly.Load(parts[0])).GetObject(parts[2]);
            if (resource == null)
            {
                throw new MissingManifestResourceException("no resource " + uri);
            }
            return resource;
        }
    }
}
