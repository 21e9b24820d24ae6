/*
 * One flat row of the hardware report, putting a computer's scan status, hardware, CPU, firmware,
 * TPM and Active Directory values side by side as single-valued properties. Most values are
 * nullable, so a row can leave out what is unknown; the few plain bools default to false.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    public class HardwareReportItem
    {
        public string Discovery_Name { get; set; }
        public string Computer_Name { get; set; }
        public string Domain { get; set; }
        public string Operating_System { get; set; }
        public string Service_Pack { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Class { get; set; }
        public bool? Is_Virtual { get; set; }
        public string Is_Virtual_String { get; set; }
        public string IP_Address { get; set; }
        public string CPU_Name { get; set; }
        public int? CPU_Count { get; set; }
        public int? CPU_Cores { get; set; }
        public int? Core_Threads { get; set; }
        public int? CPU_Logical { get; set; }
        public bool? Multi_Threading { get; set; }
        public int? CPU_Speed { get; set; }
        public DateTime? BIOS_Date { get; set; }
        public DateTime? Boot_Time { get; set; }
        public DateTime? Windows_Install_Date { get; set; }
        public DateTime? First_Install_Date { get; set; }
        public string Battery { get; set; }
        public DateTime? Last_Seen_Date { get; set; }
        /// <summary>
        /// Bytes as a long; 16 GiB is 17,179,869,184, beyond the range of int.
        /// </summary>
        public long? RAM_In_Bytes { get; set; }
        public string Serial_Number { get; set; }
        public string User { get; set; }
        public string Virtualisation_Type { get; set; }
        public bool? HyperV_Enabled { get; set; }
        public DateTime? Last_Contact_Date { get; set; }
        public string LCID { get; set; }
        public string LCID_Code { get; set; }
        public string LCID_Name { get; set; }
        public string Time_Zone { get; set; }
        /// <summary>
        /// This is nullable, while Has_Recent_Successful_Scan below is a plain bool and so always
        /// carries a value.
        /// </summary>
        public DateTime? Last_Successful_Scan { get; set; }
        public bool Has_Recent_Successful_Scan { get; set; }
        public bool Seen_Within_LSD { get; set; }
        public bool Error_Occurred { get; set; }
        public string Error_Message { get; set; }
        public string Scanner_Version { get; set; }
        public bool? MS_Shared_Computer_Licensing { get; set; }
        public string CPU_Description { get; set; }
        /// <summary>
        /// CPU codes as nullable ushorts, holding 0 to 65,535, or null when not known.
        /// </summary>
        public ushort? CPU_Address_Width { get; set; }
        public ushort? CPU_Architecture { get; set; }
        public ushort? CPU_Family { get; set; }
        public ushort? CPU_Model { get; set; }
        public ushort? CPU_Stepping { get; set; }
        public ushort? CPU_Platform_Specific { get; set; }
        public bool? UEFI { get; set; }
        public bool? UEFI_Boot { get; set; }
        public bool? UEFI_Secure_Boot { get; set; }
        public bool? Has_TPM { get; set; }
        public string TPM_Spec { get; set; }
        /// <summary>
        /// Directory values are kept apart from the scan values above. AD_IsEnabled and Is_Enabled
        /// are two separate fields and need not agree.
        /// </summary>
        public DateTime? AD_Created_Date { get; set; }
        public string AD_Description { get; set; }
        public string AD_Distinguished_Name { get; set; }
        public bool? AD_IsEnabled { get; set; }
        public DateTime? AD_LastLogon { get; set; }
        public string AD_Location { get; set; }
        public DateTime? AD_Query_Date { get; set; }
        /// <summary>
        /// Plain bools, false unless set, so a row always says yes or no to both.
        /// </summary>
        public bool Is_Discovery_Only { get; set; }
        public bool Is_Active_Directory_Only { get; set; }
        public string Parent_Host { get; set; }
        public bool? Is_Enabled { get; set; }
    }
}
