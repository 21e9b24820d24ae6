/*
 * Exchange details for a computer, with the date they were scanned; every field may be null.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class ExchangeInstance
    {
        public DateTime? ScanDate { get; set; }
        public string Edition { get; set; }
        public string Product { get; set; }
        public string Version { get; set; }
        public string Roles { get; set; }
    }
}
