using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Utilities.ScanWin.DeviceDiscovery
{
    public class ExclusionsDiscovery
    {
        private readonly DiscoveredDevicesModel discoveredDevices;

        public ExclusionsDiscovery()
        {
            discoveredDevices = DiscoveredDevicesModel.Instance;
        }

        /// <summary>
        /// Each entry is normalised to a name and an address the way the sources do, then any
        /// stored device it matches is flagged. Entries that match nothing are ignored; devices are
        /// flagged, not removed.
        /// </summary>
        public void ProcessExclusions(List<string> computersToExclude)
        {
            if (computersToExclude == null || !computersToExclude.Any())
            {
                return;
            }

            foreach (string computer in computersToExclude)
            {
                var device = new DiscoveredDevice();

                string deviceName = computer;

                // Check to see if this is actually the local host
                if (IpHelper.IsLocal(deviceName))
                {
                    string fqdn = IpHelper.GetLocalComputerFqdn();
                    if (!string.IsNullOrEmpty(fqdn))
                    {
                        deviceName = fqdn;
                    }
                }

                // Test to see if this is an IP Address
                if (IpHelper.IsIpAddress(deviceName))
                {
                    // Save the IP to the Device object
                    device.IpAddress = IpHelper.StringToIpAddress(deviceName);

                    // If this was an IP see if we can get the Name
                    string resolvedName = IpHelper.ResolveIpAddressToHost(deviceName);
                    // If reverse lookup fails, the address text becomes the name, so matching then
                    // relies on IpAddress.
                    if (!string.IsNullOrEmpty(resolvedName))
                    {
                        device.Name = resolvedName;
                    }
                    else
                    {
                        device.Name = deviceName;
                    }
                }
                else
                {
                    device.Name = deviceName;

                    // Resolve the IP address
                    device.IpAddress = IpHelper.ResolveHostToIpAddress(deviceName);
                }

                // This will be matched on Name or IpAddress or both
                var foundDevice = discoveredDevices.GetDevice(device);
                if (foundDevice != null)
                {
                    foundDevice.ExcludeDevice = true;
                }
            }
        }
    }
}
