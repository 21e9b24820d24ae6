/*
 * A device reported by one discovery source; DiscoveredDevicesModel.GetDevice finds it by Name or
 * IpAddress. The data store tests show an AD device's domain, operating system, last logon and
 * directory details copied onto its computer.
 */
using System;
using System.Net;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class DiscoveredDevice
    {
        public string Name { get; set; }
        public IPAddress IpAddress { get; set; }
        public DiscoverySourceType DiscoverySource { get; set; }
        public string DnsDomain { get; set; }
        public string OperatingSystem { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string OperatingSystemServicePack { get; set; }
        public DateTime? LastLogonDate { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string Description { get; set; }
        public string DistinguishedName { get; set; }
        public bool? IsEnabled { get; set; }
        public string Location { get; set; }
        public bool ExcludeDevice { get; set; }
    }
}
