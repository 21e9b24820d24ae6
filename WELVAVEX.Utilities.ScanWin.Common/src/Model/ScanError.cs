/*
 * An error a scan recorded, with its source and message; Error is the only level.
 */
using WELVAVEX.Utilities.ScanWin.Common.Model.Enums;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class ScanError
    {
        public SwLogLevel Level { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }
    }
}
