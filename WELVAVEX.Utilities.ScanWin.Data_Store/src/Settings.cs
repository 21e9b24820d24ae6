namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    /// <summary>
    /// Settings of the data store's reports.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The name of the computer that holds the data gathered from Active Directory itself; no
        /// scanned computer carries it, so the Autodesk report leaves it out of its latest scan date.
        /// </summary>
        public static string AD_Host_Computer => "AD_Host_Computer";
    }
}
