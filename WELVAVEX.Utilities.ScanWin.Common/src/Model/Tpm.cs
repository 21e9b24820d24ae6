/*
 * Whether a TPM is present (null when unknown), and its spec as text.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class Tpm
    {
        public bool? IsPresent { get; set; }
        public string Spec { get; set; }
    }
}
