using System;
using System.Linq;
using System.Reflection;
using WELVAVEX.Common.Logger;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Utilities.ScanWin.Data_Store;
using WELVAVEX.Utilities.ScanWin.DeviceDiscovery;

namespace WELVAVEX.Utilities.ScanWin
{
    /// <summary>
    /// ScanWin.exe: takes switches into Options, runs discovery, then the reports and the data
    /// store save, and writes the NFO files at BaseFileName.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var logger = (BasicLogger)BasicLogger.Instance;
            logger.ScreenMessages += (sender, e) => Console.WriteLine($"{e.Time} : {e.Source} : {e.Level} : {e.Message}");

            var options = Options.Instance;
            if (!ReadSwitches(args, options))
            {
                return 1;
            }

            bool discovered = new Discovery().DiscoverDevices();
            if (discovered)
            {
                if (options.ExportReports)
                {
                    new Reports().SaveReports(options.BaseFileName);
                }

                DataStore.Instance.SaveDataStore();
            }

            if (!string.IsNullOrEmpty(options.BaseFileName))
            {
                ILogger log = logger;
                if (options.IncludeMrNfo)
                {
                    log.Save(options.BaseFileName + "-MRNFO.xml");
                }

                log.SaveAsText(options.BaseFileName + "-NFO.txt");
            }

            return discovered ? 0 : 1;
        }

        /// <summary>
        /// Each switch is named after the option it sets: a text option takes the next argument,
        /// a yes/no option stands alone. The AppSetting_* options come from App.config.
        /// </summary>
        private static bool ReadSwitches(string[] args, Options options)
        {
            for (int i = 0; i < args.Length; i++)
            {
                var property = args[i].StartsWith("-")
                    ? typeof(Options).GetProperties().FirstOrDefault(p => !p.Name.StartsWith("AppSetting_") && p.Name.Equals(args[i].Substring(1), StringComparison.OrdinalIgnoreCase))
                    : null;
                if (property == null || (property.PropertyType == typeof(string) && i + 1 >= args.Length))
                {
                    Console.Error.WriteLine($"Unknown or incomplete switch: {args[i]}");
                    return false;
                }

                property.SetValue(options, property.PropertyType == typeof(bool) ? (object)true : args[++i]);
            }

            return true;
        }
    }
}
