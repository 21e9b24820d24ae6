/*
 * A FlexLM licence server: its process, vendor process, licence and log files, start time, and
 * server entries, a list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class FlexLmLicenseServer
    {
        public string Process { get; set; }
        public string VendorProcess { get; set; }
        public string LicenseFile { get; set; }
        public string LogFile { get; set; }
        public DateTime? Started { get; set; }
        public List<LicenseFileServerEntry> LicenseFileServerEntries { get; set; } = new List<LicenseFileServerEntry>();
    }
}
