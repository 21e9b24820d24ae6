/*
 * One Autodesk product run record: its file, year and nullable last run time, listed in
 * Computer.AutodeskProcessHistory.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class AutodeskProcessHistoryItem
    {
        public string Product { get; set; }
        public string ProductName { get; set; }
        public DateTime? LastRun { get; set; }
        public string FullFileName { get; set; }
        public string Year { get; set; }
    }
}
