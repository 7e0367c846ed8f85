/*
 * Stands in for the older layer's server side of one client connection: the socket, the id the
 * client was assigned (0 until it asks for one) and the commands waiting for its next reply.
 */
using System.Net.Sockets;
using System.Text;

namespace LegacyServer
{
    internal sealed class Connection
    {
        private readonly TcpClient client;

        public readonly NetworkStream Stream;
        public readonly StringBuilder Outbox = new StringBuilder();
        public int Id;

        public Connection(TcpClient client)
        {
            this.client = client;
            this.Stream = client.GetStream();
        }

        public void Close()
        {
            this.client.Close();
        }
    }
}
