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

        public static string Path(string name) => System.IO.Path.Combine(Folder, name);
    }
}
