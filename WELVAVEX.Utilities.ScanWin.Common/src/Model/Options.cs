/*
 * Holds the run's settings. The constructor fills the AppSetting_* values from appSettings, and
 * Program.ReadSwitches sets the rest by reflection, matching each switch to a property of the same
 * name.
 */
using System.Configuration;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    /// <summary>
    /// The one set of options per process. The AppSetting_* values are read from appSettings when
    /// it is created, with plain defaults for absent keys; the program sets the rest from its
    /// switches.
    /// </summary>
    public class Options : IOptions
    {
        /// <summary>
        /// The instance Program uses; each new Options reads appSettings again.
        /// </summary>
        public static Options Instance { get; } = new Options();

        public Options()
        {
            var settings = ConfigurationManager.AppSettings;
            // The ?? covers only an absent key; a key given with an empty value keeps that value.
            AppSetting_DataStorePath = settings["DataStorePath"] ?? "Default";
            // An absent or unparsable value gives false: "True" or "true" gives true, while "yes"
            // gives false.
            AppSetting_PerComputerDataStore = bool.TryParse(settings["PerComputerDataStore"], out var perComputer) && perComputer;
            // A value that is not a whole number falls back to 90. There is no range check, so
            // "-5" stays -5.
            AppSetting_ExportLastSeenDays = int.TryParse(settings["ExportLastSeenDays"], out var lastSeen) ? lastSeen : 90;
            AppSetting_PingFileDiscoveredDevices = bool.TryParse(settings["PingFileDiscoveredDevices"], out var ping) && ping;
            AppSetting_MaxThreads = int.TryParse(settings["MaxThreads"], out var threads) ? threads : 16;
            AppSetting_AdMaxAge = int.TryParse(settings["AdMaxAge"], out var maxAge) ? maxAge : 0;
        }

        public string AppSetting_DataStorePath { get; set; }
        public bool AppSetting_PerComputerDataStore { get; set; }
        public int AppSetting_ExportLastSeenDays { get; set; }
        public bool AppSetting_PingFileDiscoveredDevices { get; set; }
        public int AppSetting_MaxThreads { get; set; }
        public int AppSetting_AdMaxAge { get; set; }

        /// <summary>
        /// Switches set these: a string takes the next argument and a bool is set to true. None is
        /// ever set back to false.
        /// </summary>
        public string BaseFileName { get; set; }
        public string DeviceFile { get; set; }
        public string ExclusionsFile { get; set; }
        public string ComputerName { get; set; }
        public bool DiscoveryFromAd { get; set; }
        public string AdDomain { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool DiscoveryFromIpRange { get; set; }
        public string DiscoveryIpRange { get; set; }
        public bool InventoryRequested { get; set; }
        public bool ExchangeInventoryRequested { get; set; }
        public bool ExportReports { get; set; }
        public bool IncludeMrNfo { get; set; }
    }
}
