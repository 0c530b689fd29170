namespace Veldaren.Net.Nntp
{
    /// <summary>
    /// What every kind of connection to the news server holds: the server's host and port and the
    /// connect timeout in milliseconds.
    /// </summary>
    public abstract class ConnectionParams
    {
        public string ConnectionHost;
        public int ConnectionPort;
        public double ConnectionTimeout;
    }
}
