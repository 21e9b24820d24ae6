using System;
using System.Collections.Generic;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class LicenceServer
    {
        public string ServerName { get; set; }
        public string LicenceFile { get; set; }
    }
}
