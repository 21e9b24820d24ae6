/*
 * One timestamped message in the data store's Log list.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class DataStoreLogItem
    {
        public DateTime TimeStamp { get; set; }
        public string Message { get; set; }
    }
}
