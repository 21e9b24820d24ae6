using System.IO;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Utilities.ScanWin.Data_Store;

namespace ScanWin.Tests
{
    /// <summary>
    /// The data store is one per process: every test that uses it shares this folder, emptied and
    /// reloaded before each use, and the discovered devices are cleared with it.
    /// </summary>
    internal static class TestStore
    {
        public static readonly string Folder = TestFolder.Create();

        public static DataStore Fresh()
        {
            Options.Instance.AppSetting_DataStorePath = Folder;
            foreach (var file in Directory.GetFiles(Folder))
            {
                File.Delete(file);
            }
            DataStore.Instance.ReloadDataStore(false);
            DiscoveredDevicesModel.Instance.DiscoveredDevices.Clear();
            return DataStore.Instance;
        }

        /// <summary>
        /// Clears every option that a switch sets, as a run with no switches has them.
        /// </summary>
        public static Options NoSwitches()
        {
            var options = Options.Instance;
            foreach (var property in typeof(Options).GetProperties())
            {
                if (!property.Name.StartsWith("AppSetting_") && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(options, property.PropertyType == typeof(bool) ? (object)false : null);
                }
            }
            return options;
        }

        public static string Path(string name) => System.IO.Path.Combine(Folder, name);
    }
}
