using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    /// <summary>
    /// The devices found by every discovery source in this run, one list per process. Add may be
    /// called from parallel threads.
    /// </summary>
    public class DiscoveredDevicesModel
    {
        private static readonly DiscoveredDevicesModel _instance = new DiscoveredDevicesModel();
        private readonly object _sync = new object();

        public static DiscoveredDevicesModel Instance => _instance;

        public List<DiscoveredDevice> DiscoveredDevices { get; set; } = new List<DiscoveredDevice>();

        public void Add(DiscoveredDevice device)
        {
            lock (_sync)
            {
                DiscoveredDevices.Add(device);
            }
        }

        /// <summary>
        /// Finds a device by name, or by address when the device given has one.
        /// </summary>
        public DiscoveredDevice GetDevice(DiscoveredDevice device)
        {
            lock (_sync)
            {
                return DiscoveredDevices.FirstOrDefault(d =>
                    (!string.IsNullOrEmpty(device.Name) && string.Equals(d.Name, device.Name, StringComparison.InvariantCultureIgnoreCase)) ||
                    (device.IpAddress != null && device.IpAddress.Equals(d.IpAddress)));
            }
        }

        public int GetDiscoveredDeviceCount(DiscoverySourceType source)
        {
            lock (_sync)
            {
                return DiscoveredDevices.Count(d => d.DiscoverySource == source);
            }
        }
    }
}
