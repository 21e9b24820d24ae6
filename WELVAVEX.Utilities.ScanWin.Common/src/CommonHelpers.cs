using System;
using System.IO;

namespace WELVAVEX.Utilities.ScanWin.Common
{
    public static class CommonHelpers
    {
        /// <summary>
        /// The folder under the machine's common application data that holds ScanWin's data store
        /// when the program runs from Program Files.
        /// </summary>
        public static string GetScanWinProgramDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELVAVEX", "ScanWin");
        }
    }
}
