/*
 * Finds an IPv4 address for this machine by scanning the network interfaces in the order the
 * system reports them. The first interface that qualifies wins, even if a later one would suit
 * better.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SolriTro.Tools {
    public static class IPUtils {
        /// <summary>
        /// The IPv4 address of the first working network interface; loopback when there is none
        /// </summary>
        public static IPAddress GetMyIp() {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()) {
                if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) {
                    continue;
                }
                // An interface that is up but has only IPv6 addresses gives null here, and the
                // loop moves on to the next interface.
                UnicastIPAddressInformation address = ni.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                if (address != null) {
                    return address.Address;
                }
            }
            return IPAddress.Loopback;
        }
    }
}
