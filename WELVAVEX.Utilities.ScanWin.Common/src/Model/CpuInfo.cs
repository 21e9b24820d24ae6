/*
 * Processor details for a computer; the numeric fields are nullable ushort values, so each can
 * stay unset.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class CpuInfo
    {
        public string Description { get; set; }
        public ushort? AddressWidth { get; set; }
        public ushort? Architecture { get; set; }
        public ushort? Family { get; set; }
        public ushort? Model { get; set; }
        public ushort? Stepping { get; set; }
        public ushort? PlatformSpecfic { get; set; }
        public string Manufacturer { get; set; }
    }
}
