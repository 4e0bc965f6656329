// Stand-in for the WinDHCP DHCP server library, which no package registry serves: the settings
// that PVMDHCPServer makes. Nothing in the program starts a server, so this one serves none.
using System;
using System.Net.NetworkInformation;

namespace WinDHCP.Library
{
    /// <summary>
    /// A DHCP server's address pool and lease settings.
    /// </summary>
    public class DhcpServer
    {
        public InternetAddress StartAddress { get; set; }
        public InternetAddress EndAddress { get; set; }
        public InternetAddress Gateway { get; set; }
        public InternetAddress Subnet { get; set; }
        public TimeSpan LeaseDuration { get; set; }
        public TimeSpan OfferTimeout { get; set; }
        public bool AllowAny { get; set; }

        /// <summary>
        /// The network interface the server answers on.
        /// </summary>
        public NetworkInterface DhcpInterface { get; set; }

        /// <summary>
        /// Clears the per-client allow and deny lists; this stand-in keeps none, so AllowAny
        /// alone decides.
        /// </summary>
        public void ClearAcls()
        {
        }
    }
}
