namespace WELVAVEX.Utilities.ScanWin.Common.Model.Enums
{
    /// <summary>
    /// What a licence file server entry's value names.
    /// </summary>
    public enum LicenseValueType
    {
        NotDefined
    }
}
