/*
 * A licence server's name and the licence file for it.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class LicenceServer
    {
        public string ServerName { get; set; }
        public string LicenceFile { get; set; }
    }
}
