/*
 * Firmware flags for UEFI, UEFI boot and Secure Boot, each null when unknown.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class SystemInfo
    {
        public bool? UEFI { get; set; }
        public bool? UEFIBoot { get; set; }
        public bool? SecureBoot { get; set; }
    }
}
