/*
 * Hands out a loopback port for a test host to listen on.
 */
using System.Net;
using System.Net.Sockets;

namespace Backend.Tests
{
    internal static class FreePort
    {
        /// <summary>A loopback port that nothing listens on now.</summary>
        public static int Next()
        {
            // Port 0 lets the OS choose an unused port, and stopping the listener frees it for the
            // caller.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }
    }
}
