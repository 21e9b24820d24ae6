/*
 * Builds one Windows 11 readiness row per scanned computer by reading its hardware inventory and
 * comparing it against fixed minimums. CheckComputer reads each figure with a zero fallback, so
 * missing data fails the size and speed checks rather than throwing. It then sets the Windows 11
 * flag from the OS name and parses the TPM spec. Last come manufacturer-specific CPU rules, which
 * can only clear IsCpuFamilyValid, since it starts true.
 */
using System;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common.Model;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
	public partial class Reports : IReports
	{
	}

	internal static class ReportWindows11Readiness
	{
		// Per Windows 11 x64 hardware requirements
		private const int MinOsDiskSizeGB = 64;
		private const int MinMemoryGB = 4;
		private const int MinClockSpeedMhz = 1000;
		private const int MinLogicalCores = 2;
		private const int RequiredAddressWidth = 64;
		private const ushort PROCESSOR_ARCHITECTURE_X86 = 0;
		private const ushort PROCESSOR_ARCHITECTURE_X64 = 9;
		private const ushort PROCESSOR_ARCHITECTURE_ARM64 = 12;
		private const string INTEL_MANUFACTURER = "GenuineIntel";
		private const string AMD_MANUFACTURER = "AuthenticAMD";
		private const string QUALCOMM_MANUFACTURER = "Qualcomm Technologies Inc";

		public static Windows11ReadinessReportItem CheckComputer(Computer computer)
		{
			// Only the first disk flagged as boot is sized; with none, osDisk is null and the size
			// becomes 0, failing the disk check.
			var osDisk = computer.Hardware.Disks.Find(x => x.IsBoot.GetValueOrDefault());
			var osDiskSizeInGB = osDisk?.Size.BytesToGigabytes() ?? 0;
			// Sizes are rounded to whole GB: a 60 GB boot disk gives 60 and fails, while
			// 4294967296 bytes of RAM gives exactly 4 and passes.
			var memorySizeInGB = computer.Hardware.RamInBytes.BytesToGigabytes();
			var clockSpeed = computer.Hardware.CpuSpeed ?? 0;
			// Prefers logical processors, then physical cores, then CPU count, so a dual-core CPU
			// with CpuLogical unset still yields 2.
			var logicalCores = computer.Hardware.CpuLogical ?? computer.Hardware.CpuCores ?? computer.Hardware.CpuCount ?? 0;
			var addressWidth = computer.Hardware.CpuInfo.AddressWidth ?? 0;
			// A missing architecture becomes 0, the x86 value, so such machines still go through
			// the Intel/AMD checks below.
			var architecture = computer.Hardware.CpuInfo.Architecture ?? 0;
			var manufacturer = computer.Hardware.CpuInfo.Manufacturer ?? string.Empty;
			var model = computer.Hardware.CpuInfo.Model ?? 0;
			var family = computer.Hardware.CpuInfo.Family ?? 0;
			var stepping = computer.Hardware.CpuInfo.Stepping ?? 0;
			var platformSpecific = computer.Hardware.CpuInfo.PlatformSpecfic ?? 0;

			var reportItem = new Windows11ReadinessReportItem
			{
				ComputerName = computer.Name,
				Make = computer.Hardware.Make,
				Model = computer.Hardware.Model,
				OperatingSystem = computer.Hardware.OperatingSystem,
				IsMinOsDiskSizeValid = (osDiskSizeInGB >= MinOsDiskSizeGB),
				IsMinMemoryValid = (memorySizeInGB >= MinMemoryGB),
				IsMinClockSpeedValid = (clockSpeed >= MinClockSpeedMhz),
				IsMinLogicalCoresValid = logicalCores >= MinLogicalCores,
				IsAddressWidthValid = (addressWidth == RequiredAddressWidth),
				IsCpuFamilyValid = true,
				OsDiskGB = (ushort)osDiskSizeInGB,
				MemoryGB = (ushort)memorySizeInGB,
				CpuSpeed = (ushort)clockSpeed,
				CpuCores = (ushort)logicalCores,
				AddressWidth = (ushort)addressWidth,
				CpuArchitecture = (ushort)architecture,
				CpuManufacturer = manufacturer,
				CpuModel = (ushort)model,
				CpuFamily = (ushort)family,
				CpuStepping = (ushort)stepping,
				IsUefiAvailable = computer.Hardware.SystemInfo.UEFI.GetValueOrDefault(),
				IsUefiBoot = computer.Hardware.SystemInfo.UEFIBoot.GetValueOrDefault(),
				IsSecureBoot = computer.Hardware.SystemInfo.SecureBoot.GetValueOrDefault(),
				PlatformSpecific = (ushort)platformSpecific,
				Last_Seen_Date = computer.Hardware.LastSeenDate,
				Last_Successful_Scan = computer.LastSuccessfulScan,
				Has_Recent_Successful_Scan = computer.HasRecentSuccessfulScan
			};

			// Any OS name containing Windows 11 sets IsWindows11, which makes IsComputerValid true
			// whatever the other checks say.
			if (reportItem.OperatingSystem.Contains("Windows 11", StringComparison.InvariantCultureIgnoreCase))
			{
				reportItem.IsWindows11 = true;
			}

			var tpmSpec = computer.Hardware.Tpm?.Spec ?? string.Empty;
			// Only the text before the first comma is parsed, e.g. "2.0, 0, 1.59" becomes "2.0".
			if (tpmSpec.Contains(","))
			{
				tpmSpec = tpmSpec.Split(',')[0];
			}
			if (!string.IsNullOrEmpty(tpmSpec))
			{
				// A parsed spec is stored as Major.Minor and counts as valid only from major
				// version 2; "1.2" is kept but leaves IsTpmValid false.
				if (Version.TryParse(tpmSpec, out var tpmVersion))
				{
					reportItem.TpmSpec = $@"{tpmVersion.Major}.{tpmVersion.Minor}";
					if (tpmVersion.Major >= 2)
					{
						reportItem.IsTpmValid = true;
					}
				}
				else
				{
					reportItem.TpmSpec = tpmSpec;
					reportItem.IsTpmValid = false;
				}
			}
			else
			{
				// No TPM or an empty spec counts as invalid.
				reportItem.IsTpmValid = false;
				reportItem.TpmSpec = tpmSpec;
			}

			// Only x86, x64 and ARM64 are checked; other architectures, and x86/x64 vendors other
			// than Intel or AMD, keep IsCpuFamilyValid true.
			if (architecture == PROCESSOR_ARCHITECTURE_X86 || architecture == PROCESSOR_ARCHITECTURE_X64)
			{
				//https://learn.microsoft.com/en-us/windows-hardware/design/minimum/supported/windows-11-supported-intel-processors
				//https://learn.microsoft.com/en-us/windows-hardware/design/minimum/supported/windows-11-supported-amd-processors

				if (manufacturer.Equals(INTEL_MANUFACTURER, StringComparison.InvariantCultureIgnoreCase))
				{
					// Intel is rejected for family 6 or above with model 95 or below (family 6
					// model 85 excepted). It is also rejected for family 6 models 142 or 158 at
					// stepping 9, unless PlatformSpecific is 0x10 for 142 or 0x08 for 158. So
					// family 6 model 60 fails, and model 142 stepping 9 with 0x10 passes.
					if (((family >= 6) && (model <= 95) && !((family == 6) && (model == 85))) ||
						((family == 6) && ((model == 142) || (model == 158)) && (stepping == 9) && !((model == 142 && platformSpecific == 0x10) || (model == 158 && platformSpecific == 0x08))))
					{
						// CPU is not valid
						reportItem.IsCpuFamilyValid = false;
					}
				}
				else if (manufacturer.Equals(AMD_MANUFACTURER, StringComparison.InvariantCultureIgnoreCase))
				{
					// AMD is rejected below family 0x17 and for family 0x17 models 0x1 and 0x11; a
					// missing family reads as 0 and so fails.
					if ((family < 0x17) || ((family == 0x17) && ((model == 0x1) || (model == 0x11))))
					{
						// CPU is not valid
						reportItem.IsCpuFamilyValid = false;
					}
				}
			}
			else if (architecture == PROCESSOR_ARCHITECTURE_ARM64)
			{
				// https://docs.microsoft.com/en-us/windows-hardware/design/minimum/supported/windows-11-supported-qualcomm-processors list has families like sc7180, sc8280cx & sq1.
				// However, what is reported isn't equal to what is listed in Microsoft's catalogue, so family is ignored.

				if (!manufacturer.Equals(QUALCOMM_MANUFACTURER, StringComparison.InvariantCultureIgnoreCase))
				{
					// CPU is not valid
					reportItem.IsCpuFamilyValid = false;
				}
			}

			// The item is returned even when data was missing, with zeros in the numeric fields.
			return reportItem;
		}
	}
}
