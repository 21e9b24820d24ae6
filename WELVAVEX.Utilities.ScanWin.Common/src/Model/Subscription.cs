/*
 * A flat record pairing a computer and its domain with one decoded serial; LastScan is text, not a
 * date.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class Subscription
    {
        public string ComputerName { get; set; }
        public string Domain { get; set; }
        public string Description { get; set; }
        public string LastScan { get; set; }
        public string DecodedContentType { get; set; }
        public string Serial { get; set; }
        public string Version { get; set; }
        public string Product { get; set; }
    }
}
