/*
 * Builds Excel reports on license borrowing and Windows 11 readiness from scanned Computer
 * objects, and writes each computer's collected file contents to disk. Each report method builds
 * its workbook name from a base file name, filters and projects the computers with lazy LINQ
 * queries, and creates the workbook only when at least one row exists; otherwise it logs a "No
 * Data" warning. Each method catches its own exceptions and logs the message, so the caller
 * continues after a failed report. Every output path for collected files passes IsWithinFolder
 * before any directory or file is created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Enums = WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Utilities.ScanWin.Common;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    public partial class Reports : IReports
    {
        /// <summary>
        /// Combines three row sets into one workbook: client borrowing from registry keys, server
        /// borrowing from decoded LMUTIL output, and client mentions found in license server log
        /// files.
        /// </summary>
        private void Report_LicenseBorrowing(string baseFileName, List<Computer> _computers)
        {
            string fileName = null;

            try
            {
                fileName = baseFileName + "-Report-License Borrowing" + ".xlsx";
                _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Debug, "WMI_Inventory", "Saving Report: " + fileName);

                // Siemens Client Borrowing
                var clientBorrowingComputers = _computers.Where(w => w.HasSiemensClientLicenseBorrowing()).AsEnumerable();

                // Siemens Server Borrowing
                var serverBorrowingComputers = _computers.Where(w => w.HasSiemensServerLicenseBorrowing()).AsEnumerable();

                // Keeps registry keys named exactly "License Borrow" (case-sensitive) or starting
                // with "borrow-" in any case. Every "borrow-" key is relabeled "Feature Borrow",
                // and the key's value goes into LicenseData. Rows are grouped by computer name,
                // and within a computer they keep the stored key order.
                var clientLicenseBorrowing = clientBorrowingComputers.OrderBy(o => o.Name).SelectMany(c =>
                     c.RegistryKeys.Where(w => w.Name.Equals("License Borrow") || w.Name.StartsWith("borrow-", StringComparison.InvariantCultureIgnoreCase)).Select(s => new {
                         ComputerName = c.Name,
                         Feature = s.Name.StartsWith("borrow-", StringComparison.InvariantCultureIgnoreCase) ? "Feature Borrow" : s.Name,
                         LicenseData = s.Value
                     })
                );

                // Reads only files described "Get LMUTIL" and decoded entries of type
                // "FlexLMUTIL". The expiration column is taken from ProductCode, parsed and
                // reformatted. A null ProductCode leaves it empty.
                var serverLicenseBorrowing = serverBorrowingComputers.OrderBy(o => o.Name).SelectMany(c => 
                    c.Files.Where(w => w.Description.Equals("Get LMUTIL")).SelectMany(f =>
                        f.DecodedContents.Where(w => w.DecodedContentType.Equals("FlexLMUTIL")).Select(
                            s => new
                            {
                                ComputerName = c.Name,
                                Feature = s.Description,
                                Serial = s.Serial,
                                Product = s.Product,
                                Version = s.Version,
                                ExpirationDate = s.ProductCode?.ParseDateTime()?.ToXmlDateTimeString(),
                            }
                        )
                    )
                );

                // Unlike the two borrowing queries, this one scans every computer that has files,
                // not just those flagged for borrowing, and applies no sorting. Every capital "T"
                // in the mention text becomes a space.
                var licenseServerLog = _computers.Where(w => w.HasFiles).SelectMany(c =>
                    c.Files.Where(w => w.Description.Equals("FlexLM Log File")).SelectMany(f =>
                        f.DecodedContents.Where(w => w.Type.Equals("FlexLMLogMention")).Select(s =>
                        new
                        {
                            ComputerName = c.Name,
                            Mention = s.Description?.Replace("T", " "),
                            Serial = s.Serial,
                            Licenses = s.Product,
                        })
                    )
                );


                // Each query is lazy, so Any() and ToList() each enumerate it. Once any of the
                // three has a row, all three sheets are written, including empty ones.
                if (clientLicenseBorrowing.Any() || serverLicenseBorrowing.Any() || licenseServerLog.Any())
                {
                    var excelFile = new ExcelHelper(fileName, "ScanWin", "License Borrowing Report", "License Borrowing Details");
                    excelFile.CreateSheet("Server Borrowed", "Server Licenses Borrowed", serverLicenseBorrowing.ToList());
                    excelFile.CreateSheet("Client Borrowing", "Client License Borrowing", clientLicenseBorrowing.ToList());
                    excelFile.CreateSheet("Client Mentions", "Client Mentions In License Server Log", licenseServerLog.ToList());
                    excelFile.Save();
                }
                else
                {
                    _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Warning, "WMI_Inventory", "No Data: " + fileName);
                }

            }
            catch (Exception ex)
            {
                _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Error, "WMI_Inventory", "License borrowing report: " + ex.Message);
            }
        }

        private void Report_Windows11Readiness(string baseFileName, List<Computer> computers)
        {
            string fileName = null;

            try
            {
                fileName = baseFileName + "-Report-Windows 11 Readiness" + ".xlsx";
                _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Debug, "WMI_Inventory", "Saving Report: " + fileName);

                // Only computers with a successful scan are checked, in name order. Because the
                // query is lazy, CheckComputer runs once during Any() for the first computer and
                // again for every computer during ToList().
                var computerOutput = computers.Where(x => x.HasSuccessfulScan)
                    .OrderBy(x => x.Name)
                    .Select(x => ReportWindows11Readiness.CheckComputer(x));


                if (computerOutput.Any())
                {
                    var excelFile = new ExcelHelper(fileName, "ScanWin", "Windows 11 Readiness Report", "Windows 11 Readiness Report");
                    excelFile.CreateSheet("Windows 11 Readiness", "Windows 11 Readiness Report", computerOutput.ToList());
                    excelFile.Save();
                }
                else
                {
                    _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Warning, "WMI_Inventory", "No Data: " + fileName);
                }
            }
            catch (Exception ex)
            {
                _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Error, "WMI_Inventory", "Windows 11 Readiness report: " + ex.Message);
            }
        }

        /// <summary>
        /// Joins each item's ToString() with ";" and no trailing separator. For items A, B and C
        /// the result is "A;B;C", and an empty list gives "".
        /// </summary>
        private static string GetFileDecodedContentsAsString(List<FileDecodedContents> fileDecodedContents)
        {
            var sb = new StringBuilder();
            var i = 0;
            foreach (var file in fileDecodedContents)
            {
                if (i > 0)
                {
                    sb.Append(string.Format(";{0}", file));
                }
                else
                {
                    sb.Append(file.ToString());
                }
                ++i;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Any product name that contains "core" in any letter case maps to the per-core label. All
        /// other names return null.
        /// </summary>
        private static string GetSqlMetricFromProductName(string product)
        {
            if (product.Contains("core", StringComparison.InvariantCultureIgnoreCase))
            {
                return "Microsoft - 2-Core (Physical)";
            }
            return null;
        }

        /// <summary>
        /// Year matches are case-sensitive substring checks, while "Server" is matched in any case.
        /// For example, "Windows Server 2012 R2" gives "Microsoft - 2-Proc" and "Windows 10 Pro"
        /// gives null. The 2008/2012 test runs first, so it wins when both year groups appear.
        /// </summary>
        private static string GetOsMetricFromProductName(string product)
        {
            if (product.Contains("2008") || product.Contains("2012"))
            {
                if (product.Contains("Server", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "Microsoft - 2-Proc";
                }
            }

            if (product.Contains("2016") || product.Contains("2019"))
            {

                if (product.Contains("Server", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "Microsoft - 2-Core (OS)";
                }
            }
            return null;
        }

        public void SaveCollectedFiles(string path)
        {
            var computers = _datastore.Computers;

            try
            {
                _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Debug, "WMI_Inventory", "Saving Collected Files to: " + path);


                // The single try around the loop means an exception on any write ends the whole
                // save. Files already written remain on disk.
                foreach (var computer in computers.Where(w => w.Files != null && w.Files.Any()))
                {
                    var folderName = Path.Combine(path, computer.Name);
                    // Path.Combine returns the second argument when it is rooted, and ".."
                    // segments can climb out of the folder. Computer names that would land outside
                    // the output folder therefore cause all of that computer's files to be
                    // skipped.
                    if (!IsWithinFolder(path, folderName))
                    {
                        _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Warning, "WMI_Inventory", "Skipping collected files, invalid computer name: " + computer.Name);
                        continue;
                    }
                    int i = 1;
                    // Sorting by Description, then FileName, gives the same numbering for the same
                    // data. For example, "FlexLM Log File" sorts before "Get LMUTIL", so the log
                    // becomes File1-FlexLMLogFile and the LMUTIL file becomes File2-GetLMUTIL.
                    foreach (var fileInfo in computer.Files.OrderBy(o => o.Description).ThenBy(o => o.FileName))
                    {
                        if (fileInfo.FileContents != null)
                        {
                            // The counter increments only for files that have contents, and it
                            // increments before the name check. A file skipped below still uses up
                            // its number.
                            var localFolderName = Path.Combine(folderName, $"File{i++}-{fileInfo.Description?.Replace(" ", "")}");
                            var filePath = Path.Combine(localFolderName, fileInfo.FileName);
                            if (!IsWithinFolder(folderName, localFolderName) || !IsWithinFolder(localFolderName, filePath))
                            {
                                _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Warning, "WMI_Inventory", "Skipping collected file with invalid name: " + fileInfo.FileName);
                                continue;
                            }

                            // Directories are created only once a file is about to be written. A
                            // computer whose files all lack contents or fail the checks gets no
                            // folder.
                            if (!Directory.Exists(folderName))
                            {
                                Directory.CreateDirectory(folderName);
                            }

                            if (!Directory.Exists(localFolderName))
                            {
                                Directory.CreateDirectory(localFolderName);
                            }

                            // String contents are written as text. All other contents are written
                            // as a byte array.
                            if (fileInfo.FileContents is string s)
                            {
                                File.WriteAllText(filePath, s);
                            }
                            else
                            {
                                File.WriteAllBytes(filePath, fileInfo.FileContents as byte[]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogMessage(Enums.LogTo.File, Enums.MessageLevel.Error, "WMI_Inventory", "Error saving Files Report: " + ex.Message);
            }
        }

        /// <summary>
        /// Both paths are made absolute (resolving ".." against the current directory when
        /// relative). The folder is given exactly one trailing separator, so "C:\out" does not
        /// match "C:\output\x", and a candidate equal to the folder itself returns false. The
        /// comparison ignores case, and an empty folder means the current directory.
        /// </summary>
        private static bool IsWithinFolder(string folder, string candidate)
        {
            var folderFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var candidateFull = Path.GetFullPath(candidate);
            return candidateFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Distinct on the anonymous type compares only the Publisher value. The list therefore
        /// holds each publisher once, in order of first appearance by computer name and then by
        /// publisher.
        /// </summary>
        List<string> GetPublishersFromSerialNumbers()
        {

            var computers = _datastore.Computers;

            var output = new List<string>();

            var sn = computers.Where(w => w.SerialNumbers != null && w.SerialNumbers.Any()).OrderBy(o => o.Name).SelectMany(c =>
                        c.SerialNumbers.OrderBy(o => o.Publisher).ThenBy(o => o.Description).Select(s => new {
                            Publisher = s.Publisher
                        })
                    ).Distinct();

            foreach (var publisher in sn)
            {
                output.Add(publisher.Publisher);
            }

            return output;
        }

        /// <summary>
        /// Tests whether value appears inside any publisher name, ignoring case. For example,
        /// "soft" matches "Microsoft". An empty publisher list gives false.
        /// </summary>
        private static bool ContainsPublisher(string value, IEnumerable<string> publishers)
        {
            return publishers.Distinct().Any(publisher => publisher.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns the first argument that is neither null nor empty. For example, Coalesce(null,
        /// "", "x") gives "x", and a null array, no arguments or all-empty arguments give an empty
        /// string, never null.
        /// </summary>
        private static string Coalesce(params string[] stringList)
        {
            if (stringList == null || !stringList.Any())
            {
                return string.Empty;
            }

            foreach (var s in stringList)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    return s;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The nullable-date overload returns the first non-null value. A null array, no arguments
        /// or all-null arguments give null.
        /// </summary>
        private static DateTime? Coalesce(params DateTime?[] datetimeList)
        {
            if (datetimeList == null || !datetimeList.Any())
            {
                return null;
            }

            foreach (var dt in datetimeList)
            {
                if (dt != null)
                {
                    return dt;
                }
            }

            return null;
        }
    }
}
