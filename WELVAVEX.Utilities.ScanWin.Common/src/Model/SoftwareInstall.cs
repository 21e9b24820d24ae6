/*
 * An installed product with its path; install and scan dates are nullable, so an unknown date
 * stays null.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class SoftwareInstall
    {
        public string Publisher { get; set; }
        public string Product { get; set; }
        public string Version { get; set; }
        public DateTime? InstallDate { get; set; }
        public string InstallPath { get; set; }
        public DateTime? ScanDate { get; set; }
    }
}
