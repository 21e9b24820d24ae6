/*
 * One network adapter. Addresses, subnet, gateway and DNS are single strings, not lists, and the
 * yes/no fields are nullable so unknown stays apart from false.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class NetworkAdapter
    {
        public int Index { get; set; }
        public string Manufacturer { get; set; }
        public string Name { get; set; }
        public bool? IsPhysical { get; set; }
        public bool? IsEnabled { get; set; }
        public string MAC { get; set; }
        public string IPs { get; set; }
        public string Subnet { get; set; }
        public string Gateway { get; set; }
        public string DNS { get; set; }
        public bool? DHCP { get; set; }
    }
}
