namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    /// <summary>
    /// Where a device was discovered; ActiveDirectory is another name of AD.
    /// </summary>
    public enum DiscoverySourceType
    {
        File,
        AD,
        ActiveDirectory = AD,
        Specified,
        IpRange
    }
}
