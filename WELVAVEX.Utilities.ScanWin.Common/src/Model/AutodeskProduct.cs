/*
 * An Autodesk product result listed in AutodeskSuite.AutodeskProducts. ProductFound marks whether
 * the product was found; MajorVersion is nullable while Version and VersionString are text, and
 * LastScanDate is kept as text, not a date.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class AutodeskProduct
    {
        public bool ProductFound { get; set; }
        public int? MajorVersion { get; set; }
        public string ComputerName { get; set; }
        public string ProductName { get; set; }
        public string Version { get; set; }
        public string Domain { get; set; }
        public string LastScanDate { get; set; }
        public string SerialNumber { get; set; }
        public string FriendlyName { get; set; }
        public string VersionString { get; set; }
        public string Operator { get; set; }
        public string ProductDescription { get; set; }
    }
}
