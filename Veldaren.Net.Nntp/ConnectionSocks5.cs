/*
 * Carries the inherited host, port and timeout plus a SOCKS5 host, login and password, each
 * assigned unchanged in the constructor.
 */
using Veldaren;

namespace Veldaren.Net.Nntp
{
    public class ConnectionSocks5 : ConnectionParams
    {
        public string Socks5Host;
        public string Socks5Login;
        public string Socks5Password;

        /// <summary>
        /// The S5 arguments map in order to Socks5Host, Socks5Login and Socks5Password.
        /// </summary>
        public ConnectionSocks5(string Host, int Port, double ConnectionTimeout, string S5Host, string S5Login, string S5Pass)
        {
            this.ConnectionHost = Host;
            this.ConnectionPort = Port;
            this.ConnectionTimeout = ConnectionTimeout;
            this.Socks5Host = S5Host;
            this.Socks5Login = S5Login;
            this.Socks5Password = S5Pass;
        }
    }
}
