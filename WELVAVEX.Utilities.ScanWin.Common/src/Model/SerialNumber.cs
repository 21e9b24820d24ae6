/*
 * A serial number found for a product, with its publisher, version, type and description.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class SerialNumber
    {
        public string Publisher { get; set; }
        public string Product { get; set; }
        public string Version { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Serial { get; set; }
    }
}
