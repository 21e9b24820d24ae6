/*
 * Groups a computer's Autodesk products, administration items and product keys; each list starts
 * empty, so a computer without Autodesk data still has three usable lists.
 */
using System.Collections.Generic;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class AutodeskSuite
    {
        public List<AutodeskProduct> AutodeskProducts { get; set; } = new List<AutodeskProduct>();
        public List<AutodeskAdministrationItem> AutodeskAdministrationItems { get; set; } = new List<AutodeskAdministrationItem>();
        public List<AutodeskProductKey> AutodeskProductKeys { get; set; } = new List<AutodeskProductKey>();
    }
}
