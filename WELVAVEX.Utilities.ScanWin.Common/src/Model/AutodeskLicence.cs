/*
 * One Autodesk licence on a computer: serial number, product and year, with both server statuses
 * held as text; Computer keeps a list of these.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class AutodeskLicence
    {
        public string ComputerName { get; set; }
        public string Domain { get; set; }
        public string SerialNumber { get; set; }
        public string ProductName { get; set; }
        public string Year { get; set; }
        public string LicenseServerStatus { get; set; }
        public string LocalServerStatus { get; set; }
    }
}
