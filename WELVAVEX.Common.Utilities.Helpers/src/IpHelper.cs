using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace WELVAVEX.Common.Utilities.Helpers
{
    public static class IpHelper
    {
        /// <summary>
        /// True for the names and addresses of this computer: localhost, ".", the loopback
        /// addresses, the machine name, its FQDN and the addresses its name resolves to.
        /// </summary>
        public static bool IsLocal(string hostNameOrAddress)
        {
            if (string.IsNullOrEmpty(hostNameOrAddress)) return false;
            if (hostNameOrAddress.IsLocalHostString()) return true;
            if (hostNameOrAddress.Equals(Environment.MachineName, StringComparison.InvariantCultureIgnoreCase) ||
                hostNameOrAddress.Equals(GetLocalComputerFqdn(), StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            if (!IPAddress.TryParse(hostNameOrAddress, out var address)) return false;
            try
            {
                return Dns.GetHostAddresses(Dns.GetHostName()).Contains(address);
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// This computer's fully qualified name as its own name resolves, else its host name.
        /// </summary>
        public static string GetLocalComputerFqdn()
        {
            try
            {
                return Dns.GetHostEntry(Dns.GetHostName()).HostName;
            }
            catch (SocketException)
            {
                return Dns.GetHostName();
            }
        }

        public static bool IsIpAddress(string value)
        {
            return IPAddress.TryParse(value, out _);
        }

        public static IPAddress StringToIpAddress(string value)
        {
            return IPAddress.TryParse(value, out var address) ? address : null;
        }

        public static string ResolveIpAddressToHost(string ipAddress)
        {
            var address = StringToIpAddress(ipAddress);
            return address == null ? null : ResolveIpAddressToHost(address);
        }

        /// <summary>
        /// The host name of an address by reverse lookup, or null when there is none.
        /// </summary>
        public static string ResolveIpAddressToHost(IPAddress ipAddress)
        {
            try
            {
                var hostName = Dns.GetHostEntry(ipAddress).HostName;
                return hostName == ipAddress.ToString() ? null : hostName;
            }
            catch (SocketException)
            {
                return null;
            }
        }

        /// <summary>
        /// The first IPv4 address of a host name (else its first address), or null when it does
        /// not resolve.
        /// </summary>
        public static IPAddress ResolveHostToIpAddress(string hostName)
        {
            if (IPAddress.TryParse(hostName, out var address)) return address;
            try
            {
                var addresses = Dns.GetHostAddresses(hostName);
                return addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool CanPingIpAddress(IPAddress ipAddress)
        {
            try
            {
                using (var ping = new Ping())
                {
                    return ping.Send(ipAddress, 1000).Status == IPStatus.Success;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
