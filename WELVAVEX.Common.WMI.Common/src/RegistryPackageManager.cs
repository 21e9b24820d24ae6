using WELVAVEX.Common.Logger.Serilog;
using WELVAVEX.Common.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.IO;

namespace WELVAVEX.Common.WMI.Common
{
    /// <summary>
    /// Reads one or more registry package XML files into a single RegistryPackages set.
    /// </summary>
    public class RegistryPackageManager : IRegistryPackageManager
    {
        private const string REGISTRYPACKAGEFILE = "RegistryPackages.xml";

        private readonly WELVAVEX.Common.Logger.ILogger _logger;

        /// <summary>
        /// Publicly settable, unlike the file manager's property, but any load overwrites the
        /// assigned value.
        /// </summary>
        public RegistryPackages RegistryPackages { get; set; }

        public RegistryPackageManager()
        {
            _logger = Serilogger.Instance;
            RegistryPackages = new RegistryPackages();
        }

        /// <summary>
        /// Loads the registry packages file.
        /// </summary>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns><c>True</c> if load was done without any issues, else returns <c>false</c>.</returns>
        public bool LoadRegistryPackageFile(bool validateSignature = false)
        {
            // Catches failures in resolving the assembly folder, so this overload reports false
            // rather than throwing.
            try
            {
                string AssemblyPath = AssemblyHelper.GetExecutingAssemblyPath();
                string filePath = Path.Combine(AssemblyPath, REGISTRYPACKAGEFILE);

                return LoadRegistryPackageFile(filePath, validateSignature);
            }
            catch (Exception exc)
            {
                _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Error, "RegistryPackageManager", "Error loading registry package file: " + exc.Message);
            }

            return false;
        }

        /// <summary>
        /// Loads the registry packages file.
        /// </summary>
        /// <param name="filePath">Path where the WELVAVEX.Common.WMI.RegistryPackageManager.REGISTRYPACKAGEFILE file resides.</param>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns>
        /// <c>True</c> if load was done without any issues, else returns <c>false</c>.
        /// </returns>
        public bool LoadRegistryPackageFile(string filePath, bool validateSignature = false)
        {
            // Wrapped in a one-item list so a single path follows exactly the same rules as
            // several.
            List<string> FilePaths = new List<string>() { filePath };

            return LoadRegistryPackageFile(FilePaths, validateSignature);
        }

        /// <summary>
        /// Loads the registry packages file.
        /// </summary>
        /// <param name="filePaths">Paths where the WELVAVEX.Common.WMI.RegistryPackageManager.REGISTRYPACKAGEFILE files may reside.</param>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns>
        /// <c>True</c> if load was done without any issues, else returns <c>false</c>.
        /// </returns>
        public bool LoadRegistryPackageFile(List<string> filePaths, bool validateSignature = false)
        {
            // The previous result is always replaced, so repeated loads do not stack; a set
            // assigned through the public setter is discarded here as well.
            this.RegistryPackages = new RegistryPackages();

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
                            // while verifying is treated the same way, so unverified content is
                            // never merged.
                            if (!XmlHelper.VerifySignatureOfLDXmlFile(filePath))
                            {
                                _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Warning, "RegistryPackageManager", "Not loading registry package file that fails validation: " + filePath);
                                HadErrors = true;
                                continue;
                            }
                        }
                        catch (Exception exc)
                        {
                            _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Error, "RegistryPackageManager", "Error validating registry package file: " + exc.Message);
                            HadErrors = true;
                            continue;
                        }
                    }

                    try
                    {
                        _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Info, "RegistryPackageManager", "Loading registry package file: " + filePath);

                        var fileEntries = XmlHelper.ReadFromXmlFile<RegistryPackages>(filePath);
                        // Publishers are appended in path order without de-duplication, so the
                        // same publisher in two files appears twice.
                        this.RegistryPackages.Publishers.AddRange(fileEntries.Publishers);
                    }
                    catch (Exception exc)
                    {
                        _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Error, "RegistryPackageManager", "Error loading registry package file: " + exc.Message);
                        HadErrors = true;
                    }
                }
                else
                {
                    _logger.LogMessage(Logger.Enums.LogTo.AllLogs, Logger.Enums.MessageLevel.Error, "RegistryPackageManager", "Error registry package file does not exist: " + filePath + ".");
                    HadErrors = true;
                }
            }

            // Shrinks list capacity once loading is done, because the lists are only read from
            // here on.
            RegistryPackages.Publishers.TrimExcess();
            foreach (var publisher in this.RegistryPackages.Publishers)
            {
                publisher.Packages.TrimExcess();
            }

            return !HadErrors;
        }
    }

    public interface IRegistryPackageManager
    {
        RegistryPackages RegistryPackages { get; set; }

        /// <summary>
        /// Loads the registry packages file.
        /// </summary>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns><c>True</c> if load was done without any issues, else returns <c>false</c>.</returns>
        bool LoadRegistryPackageFile(bool validateSignature = false);

        /// <summary>
        /// Loads the registry packages file.
        /// </summary>
        /// <param name="filePath">Path where the WELVAVEX.Common.WMI.RegistryPackageManager.REGISTRYPACKAGEFILE file resides.</param>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns>
        /// <c>True</c> if load was done without any issues, else returns <c>false</c>.
        /// </returns>
        bool LoadRegistryPackageFile(string filePath, bool validateSignature = false);

        /// <summary>
        /// Loads the registry packages file.
        /// </summary>
        /// <param name="filePaths">Paths where the WELVAVEX.Common.WMI.RegistryPackageManager.REGISTRYPACKAGEFILE files may reside.</param>
        /// <param name="validateSignature">if set to <c>true</c> [validate signature].</param>
        /// <returns>
        /// <c>True</c> if load was done without any issues, else returns <c>false</c>.
        /// </returns>
        bool LoadRegistryPackageFile(List<string> filePaths, bool validateSignature = false);
    }
}
