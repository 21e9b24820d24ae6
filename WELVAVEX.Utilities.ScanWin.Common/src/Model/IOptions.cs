/*
 * A read-only view of the run's settings. Options implements it with public setters, so code given
 * an IOptions can read the settings but not change them.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    /// <summary>
    /// The run's settings: AppSetting_* come from the program's App.config, the rest from the
    /// command line.
    /// </summary>
    public interface IOptions
    {
        string AppSetting_DataStorePath { get; }
        bool AppSetting_PerComputerDataStore { get; }
        int AppSetting_ExportLastSeenDays { get; }
        bool AppSetting_PingFileDiscoveredDevices { get; }
        /// <summary>
        /// Options gives 16 when App.config has no usable value.
        /// </summary>
        int AppSetting_MaxThreads { get; }
        int AppSetting_AdMaxAge { get; }

        /// <summary>
        /// Program adds -NFO.txt to this, and -MRNFO.xml when IncludeMrNfo is set; when it is null
        /// or empty, neither file is written.
        /// </summary>
        string BaseFileName { get; }
        string DeviceFile { get; }
        string ExclusionsFile { get; }
        string ComputerName { get; }
        bool DiscoveryFromAd { get; }
        string AdDomain { get; }
        string UserName { get; }
        string Password { get; }
        bool DiscoveryFromIpRange { get; }
        string DiscoveryIpRange { get; }
        bool InventoryRequested { get; }
        bool ExchangeInventoryRequested { get; }
        bool ExportReports { get; }
        bool IncludeMrNfo { get; }
    }
}
