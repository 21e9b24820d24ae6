/*
 * One licence file server value and its LicenseValueType, whose only member is NotDefined.
 */
using WELVAVEX.Utilities.ScanWin.Common.Model.Enums;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class LicenseFileServerEntry
    {
        public string Value { get; set; }
        public LicenseValueType ValueType { get; set; }
    }
}
