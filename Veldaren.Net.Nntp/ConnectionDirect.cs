/*
 * Fills the inherited host, port and timeout fields from its constructor arguments and adds no
 * fields of its own.
 */
using Veldaren;

namespace Veldaren.Net.Nntp
{
    public class ConnectionDirect : ConnectionParams
    {
        public ConnectionDirect(string Host, int Port, double ConnectionTimeout)
        {
            this.ConnectionHost = Host;
            this.ConnectionPort = Port;
            this.ConnectionTimeout = ConnectionTimeout;
        }
    }
}
