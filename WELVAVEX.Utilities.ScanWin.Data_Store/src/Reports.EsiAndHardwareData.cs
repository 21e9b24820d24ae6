/*
 * Builds two XML reports from scanned computer data: software and licensing records ("ESI Data"),
 * and hardware records. Each method keeps computers whose scan date is strictly later than the
 * cutoff, projects several record streams with LINQ and merges them. It then writes the valid
 * records through a writer opened on a name derived from baseFileName, using DATAORIGIN. The
 * queries are deferred, so they are evaluated again by Any, by the write loop and by Count. Any
 * exception is logged and not rethrown, and an empty result logs "No Data" instead of creating a
 * writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Xml.AuditData;
using WELVAVEX.Common.Xml.Writers;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Common.Utilities.Helpers;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
  public partial class Reports : IReports
  {
    /// <summary>
    /// Merges six kinds of record per computer: software installs, SQL Server instances, the OS,
    /// Exchange, serial numbers and Shared Computer Licensing.
    /// </summary>
    private void Report_LD_EsiData(string baseFileName, List<Computer> _computers, DateTime dateMinus90)
    {
      try
      {
        var filename = baseFileName + "-ESI Data.xml";
        _logger.LogMessage(LogTo.Both, MessageLevel.Debug, "WMI_Inventory", "Saving Report: " + filename);
        // Exchange is filtered on the instance's own ScanDate, not LastSuccessfulScan, and needs
        // both a non-null instance and a non-null edition.
        var exchangeData =
            _computers.Where(w => w.ExchangeInstance != null && w.ExchangeInstance.Edition != null && w.ExchangeInstance.ScanDate > dateMinus90)
                .Select(s => new MsiDataRecord
                {
                  ComputerName = s.Name,
                  Publisher = @"Microsoft",
                  Product = s.ExchangeInstance.Product + @" " + s.ExchangeInstance.Edition,
                  Version = s.ExchangeInstance.Version,
                  Tags = new List<string> { "ScanWin", "Exchange Edition" }
                });

        // Yields one record per SQL instance, with an empty version and a metric derived from the
        // edition string alone.
        var sqlData = _computers.Where(w => w.LastSuccessfulScan > dateMinus90).SelectMany(
            c => c.SqlInstances.Select(s => new MsiDataRecord
            {
              ComputerName = c.Name,
              Publisher = @"Microsoft",
              Product = s.ProductNameFromVersion + @" " + s.Edition,
              Version = string.Empty,
              Metric = GetSqlMetricFromProductName(s.Edition),
              Tags = new List<string> { "ScanWin", "SQL Server Edition" }
            }));

        // Publisher, product and version go through WithMaxLength with limits of 255, 255 and 180.
        var msiData = _computers.Where(w => w.LastSuccessfulScan > dateMinus90).SelectMany(
            c => c.SoftwareInstalls.Select(s => new MsiDataRecord
            {
              ComputerName = c.Name,
              Publisher = s.Publisher.WithMaxLength(255),
              Product = s.Product.WithMaxLength(255),
              Version = s.Version.WithMaxLength(180),
              InstallDate = s.InstallDate,
              Tags = new List<string> { "ScanWin", "MSI Install" }
            }));

        // Computers with no OS string, or with IsActiveDirectoryOnly set, get no OS record.
        // "Microsoft " is stripped only from the product, so "Microsoft Windows 10 Pro" becomes
        // "Windows 10 Pro", while the metric still sees the full string.
        var osInstalls = _computers.Where(w => (!string.IsNullOrEmpty(w.Hardware.OperatingSystem))
            && !(w.IsActiveDirectoryOnly)
            && w.LastSuccessfulScan > dateMinus90).Select(s => new MsiDataRecord
            {
              ComputerName = s.Name,
              Publisher = @"Microsoft",
              Product = s.Hardware.OperatingSystem.Replace(@"Microsoft ", ""),
              Version = s.Hardware.OsVersion,
              Metric = GetOsMetricFromProductName(s.Hardware.OperatingSystem),
              Tags = new List<string> { "ScanWin", "OS Install" }
            });

        // This ordering by name does not decide output order, because the merged report is sorted
        // again. A null Type gives a null metric through the ?. operator.
        var serialNumbers =
            _computers.Where(w => (w.HasSerialNumbers) && w.LastSuccessfulScan > dateMinus90)
                .OrderBy(o => o.Name)
                .SelectMany(
                    c => c.SerialNumbers.Select(
                        s => new MsiDataRecord
                        {
                          ComputerName = c.Name,
                          Publisher = s.Publisher,
                          Product = s.Product,
                          Version = s.Version,
                          Metric = s.Type?.GetMetricFromAutodeskLicenseType(),
                          Tags = new List<string> { "ScanWin", "Serial Number" }
                        })
                );

        var sclData =
            _computers.Where(
                w => w.Hardware.MsSCL == true && w.LastSuccessfulScan > dateMinus90).Select(s => new MsiDataRecord
                {
                  ComputerName = s.Name,
                  Publisher = "Microsoft",
                  Product = "Shared Computer Licensing Enabled",
                  Version = string.Empty,
                  Tags = new List<string> { "ScanWin", "Shared Computer Licensing" }
                });

        // Sorts by computer, publisher, product and version before Distinct. Which records count
        // as duplicates depends on MsiDataRecord's equality.
        var msiReport = msiData.Concat(sqlData).Concat(osInstalls).Concat(exchangeData).Concat(serialNumbers).Concat(sclData)
                               .OrderBy(o => o.ComputerName)
                               .ThenBy(o => o.Publisher)
                               .ThenBy(o => o.Product)
                               .ThenBy(o => o.Version)
                               .Distinct();


        if (msiReport.Any())
        {
          var writer = new MsiWriter();
          writer.Open(filename, DATAORIGIN);

          // Records that fail IsValid are skipped, but the statistic below counts every merged
          // record, including skipped ones.
          foreach (var record in msiReport.Where(x => x.IsValid()))
            writer.WriteRecord(record);

          writer.Close();
          _logger.LogStatistic("ESI Records Exported", string.Format("{0}", msiReport.Count()));
        }
        else
          _logger.LogMessage(LogTo.Both, MessageLevel.Information, "WMI_Inventory", "No Data: " + filename);
      }
      catch (Exception ex)
      {
        // Failures anywhere, including in the writer, are reduced to the exception message here.
        _logger.LogMessage(LogTo.Both, MessageLevel.Error, "WMI_Inventory", "Error saving ESI Data: " + ex.Message);
      }
    }

    /// <summary>
    /// Writes one record per recently scanned computer, plus one per enabled Hyper-V guest found on
    /// a recently scanned host.
    /// </summary>
    private void Report_LD_HardwareData(string baseFileName, List<Computer> _computers, DateTime dateMinus90)
    {
      try
      {
        var filename = baseFileName + "-Hardware Data.xml";

        _logger.LogMessage(LogTo.Both, MessageLevel.Debug, "WMI_Inventory", "Saving Report: " + filename);
        // Needs both HasSuccessfulScan and a scan after the cutoff, and copies the hardware fields
        // with only CpuSpeed converted to a string.
        var hardware = _computers.Where(w => w.HasSuccessfulScan && w.LastSuccessfulScan > dateMinus90)
                                 .Select(c => new HardwareDataRecord
                                 {
                                   DeviceName = c.Name,
                                   DomainName = c.Hardware.Domain,
                                   OperatingSystem = c.Hardware.OperatingSystem,
                                   ServicePack = c.Hardware.ServicePack,
                                   Make = c.Hardware.Make,
                                   Model = c.Hardware.Model,
                                   DeviceType = c.Hardware.Class,
                                   PhysicalOrVirtual = c.Hardware.IsVirtualString,
                                   IPAddress = c.Hardware.IpAddress,
                                   CPUName = c.Hardware.CpuName,
                                   NumberPhysicalCPUs = c.Hardware.CpuCount,
                                   CPUCores = c.Hardware.CpuCores,
                                   CPUThreads = c.Hardware.CoreThreads,
                                   NumberLogicalCPUs = c.Hardware.CpuLogical,
                                   MultiThreadingEnabled = c.Hardware.MultiThreading,
                                   CPUSpeedInMHz = c.Hardware.CpuSpeed.ToString(),
                                   BIOSDate = c.Hardware.BiosDate,
                                   LastSeenDate = c.Hardware.LastSeenDate,
                                   RAM = c.Hardware.RamInBytes,
                                   SerialNumber = c.Hardware.SerialNumber,
                                   LastLoggedOnUser = c.Hardware.User,
                                   VirtualisationType = c.Hardware.VirtualisationType,
                                   Description = c.Hardware.SystemSku,
                                 });

        // Hosts qualify only when HyperVEnabled is true and they list at least one VM. Disabled
        // guests are dropped. A vCpuCount of 0 or less becomes null, so 0 gives null and 4 gives
        // 4. The guest takes the host's name as PhysicalHost and the host's LastSeenDate.
        var vmsWithHyperV = _computers.Where(
            w =>
            w.Hardware.HyperVEnabled == true && w.VirtualMachines.Any() && w.LastSuccessfulScan > dateMinus90).SelectMany(
                c => c.VirtualMachines.Where(w => w.Enabled).Select(v => new HardwareDataRecord
                {
                  DeviceName = v.Name,
                  PhysicalOrVirtual = "Virtual",
                  PhysicalHost = c.Name,
                  NumberPhysicalCPUs = v.vCpuCount <= 0 ? (int?)null : v.vCpuCount,
                  VirtualisationType = "Microsoft",
                  LastSeenDate = c.Hardware.LastSeenDate
                }));

        var all = hardware.Concat(vmsWithHyperV);

        if (all.Any())
        {
          var writer = new HardwareWriter();
          writer.Open(filename, DATAORIGIN);

          // Invalid records are removed before sorting by device name.
          foreach (var record in all.Where(x => x.IsValid()).OrderBy(o => o.DeviceName))
          {
            // Any record marked "Virtual", in any letter case, has its CPU detail reduced. A VM
            // reporting 8 logical CPUs ends up with NumberPhysicalCPUs of 8 and cleared core,
            // thread, logical and multithreading fields. Hyper-V guest records have no logical
            // count, so they keep their vCpuCount.
            if (record.PhysicalOrVirtual != null && record.PhysicalOrVirtual.Equals("Virtual", StringComparison.InvariantCultureIgnoreCase))
            {
              if (record.NumberLogicalCPUs != null) record.NumberPhysicalCPUs = record.NumberLogicalCPUs;
              record.CPUCores = null;
              record.CPUThreads = null;
              record.NumberLogicalCPUs = null;
              record.MultiThreadingEnabled = null;
            }

            writer.WriteRecord(record);
          }
          writer.Close();
          // Count runs the query again and includes records rejected by IsValid.
          _logger.LogStatistic("Hardware Records Exported", string.Format("{0}", all.Count()));
        }
        else
          _logger.LogMessage(LogTo.Both, MessageLevel.Information, "WMI_Inventory", "No Data: " + filename);
      }
      catch (Exception ex)
      {
        _logger.LogMessage(LogTo.Both, MessageLevel.Error, "WMI_Inventory", "Error saving Hardware Data: " + ex.Message);
      }
    }
  }
}
