namespace WELVAVEX.Utilities.ScanWin.Common.Model.Enums
{
    /// <summary>
    /// The level of an error that a scan recorded.
    /// </summary>
    public enum SwLogLevel
    {
        Error
    }
}
