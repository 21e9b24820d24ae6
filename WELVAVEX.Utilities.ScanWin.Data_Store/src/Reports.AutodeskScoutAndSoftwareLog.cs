/*
 * Builds two spreadsheet reports from a list of scanned computers. The Autodesk report gathers
 * rows from many per-computer sources into one list of AutodeskScoutItem: computer status,
 * installed products, subscriptions, network licence files, ADLM licences, last-used history,
 * Active Directory dates, administration entries and product keys. That list is sorted and written
 * to one protected sheet. Most sections only use computers scanned on or after dateMinus90. The
 * software log report flattens each computer's install and uninstall entries into rows and writes
 * them to Excel, or to CSV when there are too many rows for one worksheet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;
using WELVAVEX.Utilities.ScanWin.Common.Model;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    public partial class Reports : IReports
    {
        /// <summary>
        /// Appends each section's rows to autodeskList in a fixed order, then writes them as one
        /// sheet. The computer, product and Active Directory sections include every computer, while
        /// the other sections skip computers whose LastSuccessfulScan is before dateMinus90. Any
        /// exception is logged and swallowed, so a failure leaves no report file but does not stop
        /// the caller.
        /// </summary>
        private void Report_AutodeskScoutReport(string baseFileName, List<Computer> _computers, DateTime dateMinus90)
        {
            try
            {
                List<AutodeskScoutItem> autodeskList = new List<AutodeskScoutItem>();

                //CREATE AutodeskScout "Computer" Rows
                var compItems = from c in _computers
                                orderby c.Name
                                select new AutodeskScoutItem
                                {
                                    // Each computer gets one status row, whether or not its last
                                    // scan was recent.
                                    PC_Name = c.Name,
                                    Domain = c.Hardware.Domain,
                                    Query_Date = c.LastSuccessfulScan.ToXmlDateTimeString(),
                                    User = c.Hardware.User,
                                    IP_Address = c.Hardware.IpAddress,
                                    Description = !c.HasRecentSuccessfulScan ? "Scan Failed" : "Successful"
                                };

                autodeskList.AddRange(compItems);


                //Add Product Rows
                var prodItems = _computers.OrderBy(c => c.Name)
                                          .SelectMany(c => from prod in c.AutodeskSuite.AutodeskProducts.Distinct()
                                                           where (!prod.ProductFound && (prod.MajorVersion.HasValue && prod.MajorVersion.Value > 2010) && prod.MajorVersion.Value <= DateTime.Now.Year + 1)
                                                           orderby prod.ComputerName, prod.ProductName, prod.Version
                                                           select new AutodeskScoutItem
                                                           {
                                                               PC_Name = prod.ComputerName,
                                                               Domain = prod.Domain,
                                                               Source = "WMI-Install",
                                                               Query_Date = prod.LastScanDate,
                                                               Serial_Number = prod.SerialNumber,
                                                               Autodesk_Products = prod.FriendlyName,
                                                               Version = prod.VersionString,
                                                               Operators = prod.Operator,
                                                               Description = prod.ProductDescription
                                                           });

                autodeskList.AddRange(prodItems);

                //CREATE Scout "Subscription" Row
                var subItems = _computers.Where(c => c.LastSuccessfulScan >= dateMinus90)
                                         .OrderBy(c => c.Name)
                                         .SelectMany(c => from s in c.Subscriptions
                                                          select new
                                                          {
                                                              Name = s.ComputerName,
                                                              Domain = s.Domain,
                                                              Description = s.Description,
                                                              LastScan = s.LastScan,
                                                              DecodedContentType = s.DecodedContentType,
                                                              Serial = s.Serial,
                                                              Version = s.Version,
                                                              Product = s.Product
                                                          });

                foreach (var subItem in subItems)
                {
                    AutodeskScoutItem item = new AutodeskScoutItem
                    {
                        PC_Name = subItem.Name,
                        Domain = subItem.Domain,
                        Source = "Subscription Data",
                        Query_Status = subItem.Description,
                        Query_Date = subItem.LastScan
                    };

                    // Only the content types tested below produce a row, and any other
                    // DecodedContentType is dropped. The comparisons ignore case.
                    var add = false;
                    if (subItem.DecodedContentType.Equals("AutodeskSidecar", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // For sidecar entries the Serial field holds the sidecar ID and Product
                        // goes into the User column, so the same source fields fill different
                        // report columns depending on the type.
                        item.SideCar_ID = subItem.Serial;

                        item.User = subItem.Product;
                        add = true;
                    }
                    else if (subItem.DecodedContentType.Equals("AutodeskOxygen", StringComparison.InvariantCultureIgnoreCase) ||
                        subItem.DecodedContentType.Equals("AutodeskLoginState", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // For Oxygen and login-state entries, Serial and Version hold the user
                        // name and user ID. A null becomes "Not Available" so the cell is never
                        // empty.
                        item.Oxygen_User_Name = subItem.Serial ?? "Not Available";
                        item.Oxygen_User_ID = subItem.Version ?? "Not Available";
                        item.User = subItem.Product;
                        add = true;
                    }

                    if (add)
                        autodeskList.Add(item);
                }

                //CREATE Scout "Network-License" Row

                var networkItems = from c in _computers
                                   where c.LastSuccessfulScan >= dateMinus90 && c.LicenceServer.ServerName != null
                                   orderby c.Name
                                   select new
                                   {
                                       Name = c.Name,
                                       Domain = c.Hardware.Domain,
                                       LastSuccessfulScan = c.LastSuccessfulScan.ToXmlDateTimeString(),
                                       Product = c.LicenceServer.LicenceFile
                                   };

                // Distinct on an anonymous type compares all four property values, so identical
                // entries collapse to one. Computers with a null or empty licence file are
                // skipped.
                foreach (var s in networkItems.Distinct().Where(n => !string.IsNullOrEmpty(n.Product)))
                {
                    AutodeskScoutItem item = new AutodeskScoutItem
                    {
                        PC_Name = s.Name,
                        Domain = s.Domain,
                        Source = "Network License Server",
                        Query_Date = s.LastSuccessfulScan,
                        ADSKFLEX_License_File = s.Product
                    };

                    autodeskList.Add(item);
                }

                //CREATE ScoutItem "ADLM" ROW
                var adlmItems = _computers.Where(c => c.LastSuccessfulScan >= dateMinus90)
                                          .OrderBy(c => c.Name)
                                          .SelectMany(c => from a in c.AutodeskLicences
                                                           select new
                                                           {
                                                               // ComputerName and Domain come from the licence
                                                               // record itself, but the query date comes from the
                                                               // owning computer's last successful scan.
                                                               Name = a.ComputerName,
                                                               Domain = a.Domain,
                                                               LastSuccessfulScan = c.LastSuccessfulScan.ToXmlDateTimeString(),
                                                               Serial = a.SerialNumber,
                                                               Product = a.ProductName,
                                                               Version = a.Year,
                                                               Description = string.Concat(a.LicenseServerStatus, " --> ", a.LocalServerStatus),
                                                               LicenseServerStatus = a.LicenseServerStatus
                                                           })
                                          .Where(a => !string.IsNullOrEmpty(a.LicenseServerStatus));

                foreach (var s in adlmItems)
                {

                    AutodeskScoutItem item = new AutodeskScoutItem
                    {
                        PC_Name = s.Name,
                        Domain = s.Domain,
                        Source = "ADLM Data",
                        Query_Date = s.LastSuccessfulScan,
                        ADLM_Data = s.Serial,
                        Serial_Number = s.Serial,
                        Autodesk_Products = s.Product,
                        Version = s.Version,
                        Action_Date = s.Description,
                        Action = "Activation Request"
                    };

                    autodeskList.Add(item);

                }

                //CREATE ScoutItem Process-History Rows
                var historyItems = _computers.Where(c => c.LastSuccessfulScan >= dateMinus90)
                                             .OrderBy(c => c.Name)
                                             .SelectMany(c => from apps in c.AutodeskProcessHistory
                                                              where !(apps.Product.StartsWith("Inventor3D Exporter") || apps.Product.StartsWith("Inventor Publisher"))
                                                              select new
                                                              {
                                                                  Name = c.Name,
                                                                  Domain = c.Hardware.Domain,
                                                                  LastSuccessfulScan = c.LastSuccessfulScan.ToXmlDateTimeString(),
                                                                  Product = apps.ProductName,
                                                                  LastUsed = apps.LastRun,
                                                                  FileExists = apps.FullFileName.FileExists(),
                                                                  Version = apps.Year,
                                                                  FullPath = apps.FullFileName
                                                              });

                foreach (var s in historyItems)
                {
                    AutodeskScoutItem item = new AutodeskScoutItem
                    {
                        PC_Name = s.Name,
                        Domain = s.Domain,
                        Source = "Last Used",
                        Query_Date = s.LastSuccessfulScan,
                        Autodesk_Products = s.Product,
                        Version = s.Version,
                        Action_Date = s.LastUsed.ToXmlDateTimeString(),
                        Action = "Last Used",
                        Scan_Successful = s.FileExists,
                        Installation_Location = s.FullPath
                    };

                    autodeskList.Add(item);

                }

                // Takes the latest LastSuccessfulScan among all computers except the one named by
                // Settings.AD_Host_Computer. That date is used for a single Active Directory
                // header row without a PC name.
                var max = _computers.Where(c => !c.Name.Equals(Settings.AD_Host_Computer)).Max(c => c.LastSuccessfulScan);

                if (max != null)
                {
                    // This row has only Source and Query_Date set, and the per-computer Active
                    // Directory rows below leave Query_Date unset.
                    AutodeskScoutItem item = new AutodeskScoutItem { Source = "Active Directory", Query_Date = ExtensionMethods.ToXmlDateTimeString(max) };
                    autodeskList.Add(item);
                }

                //CREATE Scout "Active Directory" Rows
                foreach (var computer in _computers.Where(c => c.ActiveDirectory != null))
                {
                    AutodeskScoutItem createdItem = new AutodeskScoutItem
                    {
                        Source = "Active Directory",
                        PC_Name = computer.Name.HostFromFqdn(),
                        Action = "AD Created",
                        Action_Date = computer.ActiveDirectory.CreatedDate?.ToXmlDateTimeString(),
                        Machine_Location = computer.ActiveDirectory.Location
                    };

                    // Each computer with Active Directory data yields up to two rows, created and
                    // last login. Each is added only when its date produced non-empty text.
                    if (!string.IsNullOrEmpty(createdItem.Action_Date))
                        autodeskList.Add(createdItem);

                    AutodeskScoutItem loginItem = new AutodeskScoutItem
                    {
                        Source = "Active Directory",
                        PC_Name = computer.Name.HostFromFqdn(),
                        Action = "AD Login",
                        Action_Date = computer.ActiveDirectory.LastLogonDate?.ToXmlDateTimeString(),
                        Machine_Location = computer.ActiveDirectory.Location
                    };

                    // Same rule as the created row: a missing LastLogonDate means no login row.
                    if (!string.IsNullOrEmpty(loginItem.Action_Date))
                        autodeskList.Add(loginItem);
                }


                // Administration entries map Org, Value and XPath into the ADLM columns. No query
                // date is set for these rows.
                var administration = _computers.Where(c => c.LastSuccessfulScan >= dateMinus90)
                                               .OrderBy(c => c.Name)
                                               .SelectMany(c => from admin in c.AutodeskSuite.AutodeskAdministrationItems
                                                                select new AutodeskScoutItem
                                                                {
                                                                    PC_Name = c.Name,
                                                                    Domain = c.Hardware.Domain,
                                                                    Source = "Administration",
                                                                    ADLM_User_Name = admin.Org,
                                                                    ADLM_Data = admin.Value,
                                                                    ADLM_Node_ID = admin.XPath,
                                                                    Action = "Administration"
                                                                });

                autodeskList.AddRange(administration);

                // Product key entries reuse the ADLM columns for Org, Type and ProductNumber, and
                // also fill Serial_Number.
                var serialit = _computers.Where(c => c.LastSuccessfulScan >= dateMinus90)
                                         .OrderBy(c => c.Name)
                                         .SelectMany(c => from sn in c.AutodeskSuite.AutodeskProductKeys
                                                          select new AutodeskScoutItem()
                                                          {
                                                              PC_Name = c.Name,
                                                              Domain = c.Hardware.Domain,
                                                              Source = "Serialit",
                                                              ADLM_User_Name = sn.Org,
                                                              ADLM_Data = sn.Type,
                                                              ADLM_Node_ID = sn.ProductNumber,
                                                              Serial_Number = sn.SerialNumber
                                                          });

                autodeskList.AddRange(serialit);


                // The Autodesk workbook always has the fixed name AutodeskProducts.xlsx in the
                // folder of baseFileName. The software log instead adds a suffix to baseFileName
                // itself.
                var scoutExcelPath = Path.Combine(Path.GetDirectoryName(baseFileName), "AutodeskProducts.xlsx");

                // An empty list writes no file and logs a warning with the path that would have
                // been used.
                if (autodeskList.Any())
                {
                    // Create Autodesk Excel Report
                    var sheetPassword = WELVAVEX.Common.Utilities.Helpers.EncryptionHelper.DecryptString("");
                    ExcelHelper scoutExcel = new ExcelHelper(scoutExcelPath, "ScanWin", "Autodesk Scout", "Autodesk Scout Report");
                    // The final sort by PC name, product and version puts rows from all sections
                    // together by computer. OrderBy is stable, so rows with equal keys keep the
                    // section order in which they were added. Underscores stay in headers so the
                    // column names match the AutodeskScoutItem property names.
                    scoutExcel.CreateSheet<AutodeskScoutItem>("AutodeskProducts", autodeskList.OrderBy(c => c.PC_Name).ThenBy(c => c.Autodesk_Products).ThenBy(c => c.Version).Distinct().ToList()
                        , new SheetOptions()
                        {
                            SheetPassword = sheetPassword,
                            ReplaceUnderscoresInHeaders = false
                        });
                    // Columns 22 to 24 (V to X) are unlocked on the password-protected sheet so
                    // users can edit them. Their header cells V1 to X1 are then locked again so
                    // the headings stay fixed.
                    scoutExcel.UnlockColumn("AutodeskProducts", 22); //V
                    scoutExcel.UnlockColumn("AutodeskProducts", 23); //W
                    scoutExcel.UnlockColumn("AutodeskProducts", 24); //X
                    scoutExcel.LockCell("AutodeskProducts", "V1");
                    scoutExcel.LockCell("AutodeskProducts", "W1");
                    scoutExcel.LockCell("AutodeskProducts", "X1");


                    // Save comes after all lock and unlock calls, so the protection settings are
                    // written with the sheet.
                    scoutExcel.Save();
                    _logger.LogMessage(LogTo.Console, MessageLevel.Information, "WMI_Inventory", $"Saving Report: {scoutExcelPath}");
                }
                else
                    _logger.LogMessage(LogTo.Console, MessageLevel.Warning, "WMI_Inventory", $"No Data: {scoutExcelPath}");

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without a stack trace, and the method
                // returns normally.
                _logger.LogMessage(LogTo.Console, MessageLevel.Error, "WMI_Inventory",
                    $"Error saving Autodesk Scout report: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes one row per software log entry, with each computer's name, last-seen date and
        /// scan status repeated on all of its rows. Rows go to an Excel sheet, or to CSV when the
        /// count is too large. Errors are logged and swallowed like the Autodesk report.
        /// </summary>
        private void Report_SoftwareLog(string baseFileName, List<Computer> _computers)
        {
            try
            {
                // For a baseFileName of "Inv", the report path is "Inv-Report-SoftwareLog.xlsx".
                var excelPath = $"{baseFileName}-Report-SoftwareLog.xlsx";

                // This message is logged before any rows are built, so it shows the .xlsx path
                // even when the CSV branch later changes the extension.
                _logger.LogMessage(LogTo.Console, MessageLevel.Information, "WMI_Inventory", $"Saving Report: {excelPath}");

                // Computers are ordered by name, and each computer's entries are ordered newest
                // first, then by publisher and product. SelectMany keeps that nested order in the
                // output.
                var logRows = _computers.OrderBy(o => o.Name)
                                        .SelectMany(c => from s in c.SoftwareLogs
                                                         orderby s.Date descending, s.Publisher, s.Product
                                                         select new
                                                         {
                                                             Name = c.Name,
                                                             Date = s.Date,
                                                             Action = s.Action,
                                                             Publisher = s.Publisher,
                                                             Product = s.Product,
                                                             Version = s.Version,
                                                             UserName = s.User,
                                                             LastSeenDate = c.Hardware.LastSeenDate,
                                                             LastSuccessfulScan = c.LastSuccessfulScan,
                                                             HasRecentSuccessfulScan = c.HasRecentSuccessfulScan
                                                         });

                // logRows is a deferred query, so Any, Count and ToList each enumerate the
                // computers and their logs again.
                if (logRows.Any())
                {
                    // An Excel worksheet holds at most 1,048,576 rows. At 1,048,574 or more data
                    // rows the output switches to CSV, which has no such limit.
                    if (logRows.Count() >= 1048574)
                    {
                        // Replaces only the final extension, so "Inv-Report-SoftwareLog.xlsx"
                        // becomes "Inv-Report-SoftwareLog.csv".
                        excelPath = Path.ChangeExtension(excelPath, @"csv");
                        FileHelpers.ExportAsCSV(excelPath, logRows);
                    }
                    else
                    {
                        ExcelHelper logExcel = new ExcelHelper(excelPath, "ScanWin", "Software Log Report", "Software Installs and Uninstalls");

                        // This overload receives a sheet title as well as a sheet name. Default
                        // SheetOptions are used, so no sheet password is set here, unlike the
                        // Autodesk report.
                        logExcel.CreateSheet("Software Log", "Software Installs and Uninstalls", logRows.ToList(), new SheetOptions());

                        logExcel.Save();
                    }
                }
                else
                {
                    // With no log entries at all, no file is written and the warning names the
                    // .xlsx path.
                    _logger.LogMessage(LogTo.Console, MessageLevel.Warning, "WMI_Inventory",
                        $"No Data: {excelPath}");
                }
            }
            catch (Exception ex)
            {
                // The message refers to uninstalls, but this is the same report that covers both
                // installs and uninstalls.
                _logger.LogMessage(LogTo.Console, MessageLevel.Error, "WMI_Inventory", $"Error saving Software Uninstalls report: {ex.Message}");
            }
        }
    }
}
