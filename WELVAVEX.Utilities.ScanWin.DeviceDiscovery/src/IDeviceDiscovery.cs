using System.Collections.Generic;
using System.DirectoryServices;
using WELVAVEX.Utilities.ScanWin.Common;
using WELVAVEX.Utilities.ScanWin.Common.Model;

namespace WELVAVEX.Utilities.ScanWin.DeviceDiscovery
{
    public interface IDeviceDiscovery
    {
        List<string> Computers { get; }


        /// <summary>
        /// Returns the devices collected by discovery.
        /// </summary>
        List<DiscoveredDevice> GetDiscoveredDevices();


        /// <summary>
        ///     Discovers devices using the specified options
        /// </summary>
        /// <returns>True if discovery succeeds, false if discovery fails.</returns>
        bool DiscoverDevices();
    }
}
