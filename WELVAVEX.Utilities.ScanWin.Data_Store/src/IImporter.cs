namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    /// <summary>
    /// Interface for importing computer data from exported .ScanWin Data Store files.
    /// </summary>
    public interface IImporter
    {
        /// <summary>
        /// Imports .ScanWin SD card computer file objects in the specified folder.
        /// </summary>
        /// <param name="path">The path.</param>
        void ImportFromFolder(string path);
    }
}
