using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Logger.Serilog;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using NetTools;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace WELVAVEX.Utilities.ScanWin.DeviceDiscovery
{
    public interface IIPRangeDiscovery
    {
        void GetIpsInRange(string ipRange);
    }

    /// <summary>
    /// Pings every address in a range in parallel and records each responder in the shared
    /// DiscoveredDevicesModel singleton, which all instances write to.
    /// </summary>
    public class IPRangeDiscovery : IIPRangeDiscovery
    {
        private readonly int MaxDegreeOfParallelism;
        private readonly ILogger _logger;
        private readonly DiscoveredDevicesModel discoveredDevices = DiscoveredDevicesModel.Instance;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxDegreeOfParallelism"></param>
        public IPRangeDiscovery(int maxDegreeOfParallelism)
        {
            // Passed straight to ParallelOptions; -1 means no limit, and zero or below -1 makes
            // Parallel.ForEach throw.
            MaxDegreeOfParallelism = maxDegreeOfParallelism;
            _logger = Serilogger.Instance;
        }

        /// <summary>
        /// Get Devices in IP Range
        /// </summary>
        /// <param name="ipRange"></param>
        public void GetIpsInRange(string ipRange)
        {

            // Null or empty input returns silently without logging, unlike an unparsable range.
            if (string.IsNullOrEmpty(ipRange))
            {

                return;
            }

            _logger.LogMessage(LogTo.File, MessageLevel.Debug, "IPRangeDiscovery", "Discovering devices from IP Range " + ipRange);


            if (!IPAddressRange.TryParse(ipRange, out var ipAddressRange))
            {

                _logger.LogMessage(LogTo.File, MessageLevel.Error, "IPRangeDiscovery", "Invalid IP Range: " + ipRange);

                return;
            }

            // Get the IP address range as an enumerable
            var allIps = ipAddressRange.AsEnumerable();
            // The range is enumerated again by each Count() call and by the loop; a very large
            // range costs that much each time.
            _logger.LogMessage(LogTo.File, MessageLevel.Debug, "IPRangeDiscovery",
                $"Checking {allIps.Count()} IPs for active devices");

            // Start time to measure duration
            var startTime = DateTime.UtcNow;

            // Calculate estimated duration: 4 seconds (to get threads created) + (0.56 seconds per IP address in the range)
            var estimatedDuration = (int)(4 + (allIps.Count() * 0.56));
            // With 100 addresses: 4 + 100 * 0.56 = 60 seconds, logged as 0h 1m 0s.
            var ts = new TimeSpan(0, 0, estimatedDuration);

            _logger.LogMessage(LogTo.File, MessageLevel.Debug, "IPRangeDiscovery",
                               $"This will take approximately {ts:h'h 'm'm 's's'}");

            // Try to discover devices
            Parallel.ForEach(ipAddressRange.AsEnumerable(), new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism }, ipaddress =>
            {
                // Several CheckIp calls run at once, so discoveredDevices.Add is reached
                // concurrently.
                CheckIp(ipaddress);
            });

            // Calculate duration and devices per second
            var duration = DateTime.UtcNow - startTime;
            // Truncates rather than rounds to two decimals: 254 addresses in 60 seconds gives
            // 4.2333, logged as 4.23.
            var devicesPerSec = Math.Truncate(allIps.Count() / duration.TotalSeconds * 100) / 100;

            // Write duration and devices per second to log
            var deviceCount = discoveredDevices.GetDiscoveredDeviceCount(DiscoverySourceType.IpRange);
            // This count includes every IpRange device in the shared model, not only those found
            // in this call.
            _logger.LogMessage(LogTo.File, MessageLevel.Debug, "IPRangeDiscovery",
                               $"Found {deviceCount} devices in {duration:h'h 'm'm 's's'} ({devicesPerSec} devices per second)");
        }

        /// <summary>
        /// Check IP Addresse
        /// </summary>
        /// <param name="ipaddress"></param>
        private void CheckIp(IPAddress ipaddress)
        {
            if (CanPingHost(ipaddress))
            {
                // Only responders are recorded; an address that blocks ping is never listed.
                var discoveredDevice = new DiscoveredDevice()
                {
                    IpAddress = ipaddress,
                    DiscoverySource = DiscoverySourceType.IpRange
                };

                // If local host then assume this computer, this will fail if we are connected to a VPN or have VmWare or Virtual PC adapters
                // These will return a different host name that is not associated with the IP address of the nic adapter if local host
                if (IpHelper.IsLocal(ipaddress.ToString()))
                {
                    // A local address is named by this computer's FQDN; if that is empty, it falls
                    // through to reverse lookup.
                    var fqdn = IpHelper.GetLocalComputerFqdn();

                    if (!string.IsNullOrEmpty(fqdn))
                    {
                        discoveredDevice.Name = fqdn;
                        discoveredDevices.Add(discoveredDevice);
                        return;
                    }
                }

                // Resolve IP to host
                var hostname = IpHelper.ResolveIpAddressToHost(ipaddress);
                // The name falls back from host name to the address text, so Name is never left
                // empty.
                if (!string.IsNullOrEmpty(hostname))
                {
                    discoveredDevice.Name = hostname;
                }
                else
                {
                    discoveredDevice.Name = ipaddress.ToString();
                }

                discoveredDevices.Add(discoveredDevice);
            }
        }

        /// <summary>
        /// Send ICMP ping to host address
        /// </summary>
        /// <param name="ipaddress"></param>
        /// <returns></returns>
        static bool CanPingHost(IPAddress ipaddress)
        {
            var canPingHost = false;
            Ping ping = null;

            try
            {
                ping = new Ping();
                // Each address waits up to 2000 ms, so one slot is held up to 2 seconds per silent
                // host.
                var pr = ping.Send(ipaddress, 2000);
                if (pr.Status == IPStatus.Success)
                {
                    canPingHost = true;
                }
            }
            catch (PingException)
            {
            }
            finally
            {
                if (ping != null)
                {
                    ping.Dispose();
                }
            }

            return canPingHost;
        }

        /// <summary>
        /// Applies the same null, empty and parse rules as GetIpsInRange, so a range that passes
        /// here is not rejected there as invalid.
        /// </summary>
        public static bool IsValidIpAddressRange(string ipRange)
        {

            if (string.IsNullOrEmpty(ipRange))
            {

                return false;
            }

            return IPAddressRange.TryParse(ipRange, out _);
        }
    }
}
