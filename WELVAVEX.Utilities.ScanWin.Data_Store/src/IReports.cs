namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    /// <summary>
    /// Writes the collected files and reports out; baseFileName is the stem for the report file
    /// names.
    /// </summary>
    public interface IReports
    {
        /// <summary>
        /// Saves the collected files.
        /// </summary>
        /// <param name="path">The path.</param>
        void SaveCollectedFiles(string path);
        /// <summary>
        /// Saves the reports.
        /// </summary>
        void SaveReports(string baseFileName);
    }
}
