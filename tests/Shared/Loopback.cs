using System.Net;
using System.Net.Sockets;

namespace JalneTro
{
    internal static class Loopback
    {
        /// <summary>A port on 127.0.0.1 that nothing listens on, for a replacement server or an unreachable address.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
