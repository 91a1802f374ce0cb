using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SoldeRa.Communication
{
    /// <summary>
    /// TCP link to the gateway. Every message, both ways, is UTF-8 XML text ended by one zero
    /// byte.
    /// </summary>
    public class XMLSocket
    {
        private TcpClient client;
        private Stream stream;
        private Object send_lock = new Object();

        /// <summary>
        /// Gives false when the gateway cannot be reached.
        /// </summary>
        public bool connect(string ip, int port)
        {
            try
            {
                TcpClient new_client = new TcpClient();
                new_client.Connect(ip, port);
                stream = new BufferedStream(new_client.GetStream());
                client = new_client;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True from a successful connect until close.
        /// </summary>
        public bool isConnected()
        {
            return client != null;
        }

        public void sendCommand(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text + "\0");
            lock (send_lock)
            {
                try
                {
                    TcpClient link = client;
                    link.GetStream().Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Waits for the next message; null when the link ends.
        /// </summary>
        public string readMessage()
        {
            Stream link = stream;
            MemoryStream message = new MemoryStream();
            try
            {
                int value;
                while ((value = link.ReadByte()) > 0)
                {
                    message.WriteByte((byte)value);
                }
                if (value < 0)
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return Encoding.UTF8.GetString(message.ToArray());
        }

        public void close()
        {
            TcpClient link = client;
            client = null;
            if (link != null)
            {
                link.Close();
            }
        }
    }
}
