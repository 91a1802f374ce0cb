using System;
using SoldeRa.Config;

namespace SoldeRa.Communication.Protocol.Handler
{
    /// <summary>
    /// Base of the handlers that turn gateway messages into widget changes. Each registers
    /// itself with the socket handler, which hands it every message; it processes those it
    /// claims through willProcess.
    /// </summary>
    public abstract class AbstractProtocolHandler
    {
        protected XMLSocketHandler xmlsock_handler;

        public AbstractProtocolHandler(XMLSocketHandler xmlsock_handler)
        {
            this.xmlsock_handler = xmlsock_handler;
            xmlsock_handler.addHandler(this);
        }

        protected abstract bool willProcess(string data);

        public abstract void setWidget(SoldeRa.Widget.AbstractWidget widget);

        /// <summary>
        /// Processes the message when this handler claims it.
        /// </summary>
        public void receive(string data)
        {
            if (willProcess(data))
            {
                process(data);
            }
        }

        public virtual void process(string data)
        {
            processResponse(data);
        }

        public virtual void processResponse(string data)
        {
        }

        /// <summary>
        /// Asks the gateway for the state of this handler's devices.
        /// </summary>
        public virtual void getCurrentStatus()
        {
        }

        /// <summary>
        /// The text between the two double quotes after the first occurrence of key; null when
        /// missing.
        /// </summary>
        protected string getPropValue(string data, string key)
        {
            return AddInConfig.getPropValue(data, key);
        }

        /// <summary>
        /// A number as the gateway writes it, decimal or "0x" hex: "0x38" and "56" both give 56.
        /// </summary>
        protected static int parseNumber(string text)
        {
            if (text.StartsWith("0x"))
            {
                return Convert.ToInt32(text.Substring(2), 16);
            }
            return Int32.Parse(text);
        }

        /// <summary>
        /// The number in attribute name of data; throws when it is missing.
        /// </summary>
        protected int getNumber(string data, string name)
        {
            return parseNumber(getPropValue(data, " " + name + "="));
        }
    }
}
