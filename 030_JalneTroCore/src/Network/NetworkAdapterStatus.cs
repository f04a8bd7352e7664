using System.Net.NetworkInformation;

namespace JalneTro.Core.Network
{
    /// <summary>
    /// Whether the machine has a network at all, as opposed to a connection to the JalneTro
    /// service (<see cref="ConnectivityManager"/>).
    /// </summary>
    public static class NetworkAdapterStatus
    {
        /// <summary>
        /// True when a network adapter other than loopback or tunnel is up.
        /// </summary>
        public static bool IsAvailable => NetworkInterface.GetIsNetworkAvailable();
    }
}
