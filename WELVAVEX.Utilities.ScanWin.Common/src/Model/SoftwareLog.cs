/*
 * One logged action on a product version, with the user and a nullable date.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class SoftwareLog
    {
        public string Publisher { get; set; }
        public DateTime? Date { get; set; }
        public string Action { get; set; }
        public string Product { get; set; }
        public string Version { get; set; }
        public string User { get; set; }
    }
}
