using System;
using System.Collections.Generic;
using System.IO;

using WELVAVEX.Common.Logger.Serilog;
using WELVAVEX.Common.Utilities.Helpers;

namespace WELVAVEX.Common.WMI.Common
{
    /// <summary>
    /// Reads one or more file package XML files into a single FilePackages set and converts that
    /// set into file-search, process and file-copy lists.
    /// </summary>
    public class FilePackageManager : IFilePackageManager
    {
        private const string FILEPACKAGEFILE = "FilePackages.xml";

        private readonly WELVAVEX.Common.Logger.ILogger _logger;

        public FilePackages FilePackages { get; private set; }

        public FilePackageManager()
        {
            _logger = Serilogger.Instance;
            FilePackages = new FilePackages();
        }

        /// <summary>
        /// Loads the file packages file.
        /// </summary>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns><c>True</c> if load was done without any issues, else returns <c>false</c>.</returns>
        public bool LoadFilePackageFile(bool validateSignature = false)
        {
            // Catches failures in resolving the assembly folder, so this overload reports false
            // rather than throwing.
            try
            {
                // The default file is expected beside the executing assembly.
                string AssemblyPath = AssemblyHelper.GetExecutingAssemblyPath();
                string filePath = Path.Combine(AssemblyPath, FILEPACKAGEFILE);

                return LoadFilePackageFile(filePath, validateSignature);
            }
            catch (Exception exc)
            {
                _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Error, "FilePackageManager", "Error loading files package file: " + exc.Message);
            }

            return false;
        }

        /// <summary>
        /// Loads the file packages file.
        /// </summary>
        /// <param name="filePath">Path where the WELVAVEX.Common.WMI.FilePackageManager.FILEPACKAGEFILE file resides.</param>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns>
        /// <c>True</c> if load was done without any issues, else returns <c>false</c>.
        /// </returns>
        public bool LoadFilePackageFile(string filePath, bool validateSignature = false)
        {
            // Wrapped in a one-item list so a single path follows exactly the same rules as
            // several.
            List<string> FilePaths = new List<string>() { filePath };
            return LoadFilePackageFile(FilePaths, validateSignature);
        }

        /// <summary>
        /// Loads the file packages file.
        /// </summary>
        /// <param name="filePaths">Paths where the WELVAVEX.Common.WMI.FilePackageManager.FILEPACKAGEFILE files must reside.</param>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns>
        /// <c>True</c> if load was done without any issues, else returns <c>false</c>.
        /// </returns>
        public bool LoadFilePackageFile(List<string> filePaths, bool validateSignature = false)
        {
            // The previous result is always replaced, so publishers from an earlier call never
            // carry over; after a failed call the property holds only what loaded in this call.
            this.FilePackages = new FilePackages();

            // Set by any missing, unverified, unreadable or unparsable file, while the loop still
            // goes on to the remaining files; an empty list returns true with no publishers.
            bool HadErrors = false;

            foreach (var filePath in filePaths)
            {
                // A missing file counts as an error but does not stop the other files from
                // loading.
                if (File.Exists(filePath))
                {
                    if (validateSignature)
                    {
                        try
                        {
                            // A file that fails verification is skipped entirely, and a throw
                            // while verifying is treated the same way, so unverified content never
                            // reaches the merge below.
                            if (!XmlHelper.VerifySignatureOfLDXmlFile(filePath))
                            {
                                _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Warning, "FilePackageManager", "Not loading files package file that fails validation: " + filePath);
                                HadErrors = true;
                                continue;
                            }
                        }
                        catch (Exception exc)
                        {
                            _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Error, "FilePackageManager", "Error validating files package file: " + exc.Message);
                            HadErrors = true;
                            continue;
                        }
                    }

                    try
                    {
                        // Logged before reading, so a following error entry can be matched to this
                        // path.
                        _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Info, "FilePackageManager", "Loading files package file: " + filePath);

                        var fileEntries = XmlHelper.ReadFromXmlFile<FilePackages>(filePath);
                        // Publishers are appended in the order the paths were given, with no
                        // merging or de-duplication, so a publisher present in two files appears
                        // twice.
                        this.FilePackages.Publishers.AddRange(fileEntries.Publishers);
                    }
                    catch (Exception exc)
                    {
                        _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Error, "FilePackageManager", "Error loading files package file: " + exc.Message);
                        HadErrors = true;
                    }
                }
                else
                {
                    _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Error, "FilePackageManager", "Error files package file does not exist: " + filePath + ".");
                    HadErrors = true;
                }
            }

            // Shrinks list capacity once loading is done, because the lists are only read from
            // here on; adding to them later just grows them again.
            FilePackages.Publishers.TrimExcess();
            foreach (var publisher in this.FilePackages.Publishers)
            {
                publisher.Packages.TrimExcess();
            }

            return !HadErrors;
        }

        /// <summary>
        /// Converts the entire <see cref="FilePackage.FilePackages"/> into
        /// <see cref="WELVAVEX.Common.WMI.Common.WmiFilesToFind"/> format.
        /// </summary>
        /// <returns><see cref="WELVAVEX.Common.WMI.Common.WmiFilesToFind"/> representation
        /// of <see cref="FilePackage.FilePackages"/>.</returns>
        public WmiFilesToFind GetAsWmiFilesToFind() => FilePackages.AsWmiFilesToFind();

        /// <summary>
        /// Converts the entire <see cref="FilePackage.FilePackages"/> into
        /// <see cref="WELVAVEX.Common.WMI.Common.WmiProcesses"/> format.
        /// </summary>
        /// <returns><see cref="WELVAVEX.Common.WMI.Common.WmiProcesses"/> representation
        /// of <see cref="FilePackage.FilePackages"/>.</returns>
        public WmiProcesses GetAsWmiProcesses() => FilePackages.AsWmiProcesses();

        /// <summary>
        /// Converts the entire <see cref="FilePackage.FilePackages"/> into
        /// <see cref="WELVAVEX.Common.WMI.Common.WmiFilesToCopy"/> format.
        /// </summary>
        /// <returns><see cref="WELVAVEX.Common.WMI.Common.WmiFilesToCopy"/> representation
        /// of <see cref="FilePackage.FilePackages"/>.</returns>
        public WmiFilesToCopy GetAsWmiFilesToCopy() => FilePackages.AsWmiFilesToCopy();

    }

    /// <summary>
    /// Does not expose the process and file-copy conversions, so callers holding only this
    /// interface cannot reach them.
    /// </summary>
    public interface IFilePackageManager
    {
        FilePackages FilePackages { get; }

        /// <summary>
        /// Loads the file packages file.
        /// </summary>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns><c>True</c> if load was done without any issues, else returns <c>false</c>.</returns>
        bool LoadFilePackageFile(bool validateSignature = false);

        /// <summary>
        /// Loads the file packages file.
        /// </summary>
        /// <param name="filePath">Path where the WELVAVEX.Common.WMI.FilePackageManager.FILEPACKAGEFILE file resides.</param>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns>
        /// <c>True</c> if load was done without any issues, else returns <c>false</c>.
        /// </returns>
        bool LoadFilePackageFile(string filePath, bool validateSignature = false);

        /// <summary>
        /// Loads the file packages file.
        /// </summary>
        /// <param name="filePaths">Paths where the WELVAVEX.Common.WMI.FilePackageManager.FILEPACKAGEFILE files must reside.</param>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns>
        /// <c>True</c> if load was done without any issues, else returns <c>false</c>.
        /// </returns>
        bool LoadFilePackageFile(List<string> filePaths, bool validateSignature = false);

        /// <summary>
        /// Converts the entire <see cref="FilePackage.FilePackages"/> into
        /// <see cref="WELVAVEX.Common.WMI.Common.WmiFilesToFind"/> format.
        /// </summary>
        /// <returns><see cref="WELVAVEX.Common.WMI.Common.WmiFilesToFind"/> representation
        /// of <see cref="FilePackage.FilePackages"/>.</returns>
        WmiFilesToFind GetAsWmiFilesToFind();
    }
}
