/*
 * Holds one row of the Windows 11 readiness report: the computer's identity, a flag per hardware
 * check, the raw figures behind them, and scan dates. CheckComputer fills the setters;
 * IsComputerValid is the only computed member.
 */
using WELVAVEX.Common.Utilities.Helpers;
using System;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
	public class Windows11ReadinessReportItem
	{
		public string ComputerName
		{
			get; set;
		}

		public string Make
		{
			get; set;
		}

		public string Model
		{
			get; set;
		}

		public string OperatingSystem
		{
			get; set;
		}

		public bool IsComputerValid
		{
			get
			{
				// Passes only when all seven requirement flags are true, or whenever the OS
				// already reports Windows 11; the UEFI and Secure Boot flags are recorded but do
				// not affect the result.
				return (IsMinOsDiskSizeValid && IsMinMemoryValid && IsMinClockSpeedValid && IsMinLogicalCoresValid && IsAddressWidthValid && IsCpuFamilyValid && IsTpmValid) || IsWindows11;
			}
		}

		public bool IsWindows11
		{
			get; set;
		}

		public bool IsMinOsDiskSizeValid
		{
			get; set;
		}

		public bool IsMinMemoryValid
		{
			get; set;
		}

		public bool IsMinClockSpeedValid
		{
			get; set;
		}

		public bool IsMinLogicalCoresValid
		{
			get; set;
		}

		public bool IsAddressWidthValid
		{
			get; set;
		}

		public bool IsCpuFamilyValid
		{
			get; set;
		}

		public bool IsTpmValid
		{
			get; set;
		}

		public bool IsUefiAvailable
		{
			get;set;
		}

		public bool IsUefiBoot
		{
			get; set;
		}

		public bool IsSecureBoot
		{
			get; set;
		}

		/// <summary>
		/// Major.Minor when the spec parses, otherwise the raw text before any comma, or empty.
		/// </summary>
		public string TpmSpec
		{
			get; set;
		}

		public ushort OsDiskGB
		{
			get; set;
		}

		public ushort MemoryGB
		{
			get; set;
		}

		public ushort CpuSpeed
		{
			get; set;
		}

		public ushort CpuCores
		{
			get; set;
		}

		public ushort AddressWidth
		{
			get; set;
		}

		public ushort CpuArchitecture
		{
			get; set;
		}

		public string CpuManufacturer
		{
			get; set;
		}

		public ushort CpuModel
		{
			get; set;
		}

		public ushort CpuFamily
		{
			get; set;
		}

		public ushort CpuStepping
		{
			get; set;
		}

		public ushort PlatformSpecific
		{
			get; set;
		}

		public DateTime? Last_Seen_Date { get; set; }
		public DateTime? Last_Successful_Scan { get; set; }
		public bool Has_Recent_Successful_Scan { get; set; }
	}
}
