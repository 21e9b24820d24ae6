/*
 * A product number and serial number with their Org and Type, listed in AutodeskSuite.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class AutodeskProductKey
    {
        public string Org { get; set; }
        public string Type { get; set; }
        public string ProductNumber { get; set; }
        public string SerialNumber { get; set; }
    }
}
