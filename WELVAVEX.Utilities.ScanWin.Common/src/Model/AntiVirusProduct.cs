/*
 * An antivirus product on a computer, with nullable enabled and up-to-date flags.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class AntiVirusProduct
    {
        public string Name { get; set; }
        public bool? Enabled { get; set; }
        public bool? UpToDate { get; set; }
    }
}
