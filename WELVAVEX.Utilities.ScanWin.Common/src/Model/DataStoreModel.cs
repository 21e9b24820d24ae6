/*
 * The data store's contents: its computers, its log, and its created and updated times. Both lists
 * start empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class DataStoreModel
    {
        public List<Computer> Computers { get; set; } = new List<Computer>();
        public List<DataStoreLogItem> Log { get; set; } = new List<DataStoreLogItem>();
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
    }
}
