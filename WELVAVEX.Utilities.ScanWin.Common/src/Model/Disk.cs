/*
 * One disk; nullable sizes and boot flag keep an unknown value apart from zero or false.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class Disk
    {
        public string Device { get; set; }
        public string Serial { get; set; }
        public long? Size { get; set; }
        public long? Free { get; set; }
        public bool? IsBoot { get; set; }
    }
}
