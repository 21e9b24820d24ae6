using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using WELVAVEX.Utilities.ScanWin.Common;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    /// <summary>
    /// Defines an item for the Autodesk Scout report.
    /// </summary>
    public sealed class AutodeskScoutItem : IEquatable<AutodeskScoutItem>
    {
        /// <summary>
        /// Hostname for the source computer.
        /// </summary>
        [Description("PC_Name")]
        public String PC_Name { get; set; }

        /// <summary>
        /// Autodesk products installed on device.
        /// </summary>
        [Description("Autodesk_Products")]
        public String Autodesk_Products { get; set; }

        /// <summary>
        /// Version
        /// </summary>
        [Description("Version")]
        public String Version { get; set; }

        /// <summary>
        /// The serial number of the licensed product.
        /// </summary>
        [Description("Serial_Number")]
        public String Serial_Number { get; set; }

        /// <summary>
        ///	Standalone / Managed
        /// </summary>
        [Description("Installation_Type")]
        public String Installation_Type { get; set; }

        /// <summary>
        /// Path where product is installed.
        /// </summary>
        [Description("Installation_Location")]
        public String Installation_Location { get; set; }

        /// <summary>
        /// Whether data from device was successfully gathered.
        /// </summary>
        [Description("Query_Status")]
        public String Query_Status { get; set; }

        /// <summary>
        /// Date data was gathered from device. Format: YYYY/MM/DD HH:MM:SS 24H
        /// </summary>
        [Description("Query_Date")]
        public String Query_Date { get; set; }

        /// <summary>
        /// Contents of ADSKFLEX_LICENSE_FILE environment variable.
        /// </summary>
        [Description("ADSKFLEX_License_File")]
        public String ADSKFLEX_License_File { get; set; }

        /// <summary>
        /// Date the action was performed (purchase, reinstall, deployment.) Format: YYYY/MM/DD HH:MM:SS 24H
        /// </summary>
        [Description("Action_Date")]
        public String Action_Date { get; set; }

        /// <summary>
        ///	Action performed on device. Valid values - Remove/Deploy/Repair/Upgrade/Create/Uninstall/Maintain
        /// </summary>
        [Description("Action")]
        public String Action { get; set; }

        /// <summary>
        /// Last used to log in to the device during data gathering.
        /// </summary>
        [Description("User")]
        public String User { get; set; }

        /// <summary>
        /// Date product was installed on device. Extracted from the appropriate product registry key. Format: YYYY/MM/DD HH:MM:SS 24H
        /// </summary>
        [Description("Installation_Date")]
        public String Installation_Date { get; set; }

        /// <summary>
        /// Date Windows was installed on the device. Format: YYYY/MM/DD HH:MM:SS 24H
        /// </summary>
        [Description("Windows_Installation_Date")]
        public String Windows_Installation_Date { get; set; }

        /// <summary>
        /// True if the data was successfully gathered, false if not.
        /// </summary>
        [Description("Scan_Successful")]
        public Boolean? Scan_Successful { get; set; }

        /// <summary>
        /// Domain the device is a part of.
        /// </summary>
        [Description("Domain")]
        public String Domain { get; set; }

        /// <summary>
        /// Direct Report/AMT/Virtual
        /// </summary>
        [Description("Source")]
        public String Source { get; set; }

        /// <summary>
        /// Actual ID unique for a scan by host
        /// </summary>
        [Description("SideCar_ID")]
        public String SideCar_ID { get; set; }

        /// <summary>
        /// ADLM data.
        /// </summary>
        [Description("ADLM_Data")]
        public String ADLM_Data { get; set; }

        /// <summary>
        /// Oxygen user name.
        /// </summary>
        [Description("Oxygen_User_Name")]
        public String Oxygen_User_Name { get; set; }

        /// <summary>
        /// Oxygen user ID.
        /// </summary>
        [Description("Oxygen_User_ID")]
        public String Oxygen_User_ID { get; set; }

        /// <summary>
        /// Machine location.
        /// </summary>
        [Description("Machine_Location")]
        public String Machine_Location { get; set; }

        /// <summary>
        /// Region.
        /// </summary>
        [Description("Region")]
        public String Region { get; set; }

        /// <summary>
        /// Notes.
        /// </summary>
        [Description("Notes")]
        public String Notes { get; set; }

        /// <summary>
        /// Physical/Virtual/Hyper-v
        /// </summary>
        [Description("PC_Type")]
        public String PC_Type { get; set; }

        /// <summary>
        /// Physical/Virtual/Hyper-v
        /// </summary>
        [Description("VM_Type")]
        public String VM_Type { get; set; }

        /// <summary>
        /// Product Code
        /// </summary>
        [Description("Product_Code")]
        public String Product_Code { get; set; }

        /// <summary>
        /// Bundle Code
        /// </summary>
        [Description("Bundle_Code")]
        public String Bundle_Code { get; set; }


        /// <summary>
        /// Device ID 1
        /// </summary>
        [Description("Device_ID_1")]
        public String Device_ID_1 { get; set; }

        /// <summary>
        /// Authenticode Valid
        /// </summary>
        [Description("Authenticode_Valid")]
        public String Authenticode_Valid { get; set; }

        /// <summary>
        /// MD5 Hash
        /// </summary>
        [Description("MD5_Hash")]
        public String MD5_Hash { get; set; }

        /// <summary>
        /// DID v1
        /// </summary>
        [Description("DIDv1")]
        public String DIDv1 { get; set; }

        /// <summary>
        /// DID v2
        /// </summary>
        [Description("DIDv2")]
        public String DIDv2 { get; set; }

        /// <summary>
        /// IP address of the device
        /// </summary>
        [Description("IP_Address")]
        public String IP_Address { get; set; }

        /// <summary>
        /// Scan status or product description
        /// </summary>
        [Description("Description")]
        public String Description { get; set; }

        /// <summary>
        /// Operators of the product
        /// </summary>
        [Description("Operators")]
        public String Operators { get; set; }

        /// <summary>
        /// ADLM organisation or user name
        /// </summary>
        [Description("ADLM_User_Name")]
        public String ADLM_User_Name { get; set; }

        /// <summary>
        /// ADLM node or product number
        /// </summary>
        [Description("ADLM_Node_ID")]
        public String ADLM_Node_ID { get; set; }

        /// <summary>
        /// Determine if this instance is equal to another of the same type.
        /// </summary>
        public Boolean Equals(AutodeskScoutItem other)
        {
            // Check for a null value.
            if (other is null) return false;

            // Let's compare the values.
            if (Action == other.Action
                && Action_Date == other.Action_Date
                && ADLM_Data == other.ADLM_Data
                && ADSKFLEX_License_File == other.ADSKFLEX_License_File
                && Autodesk_Products == other.Autodesk_Products
                && Bundle_Code == other.Bundle_Code
                && Device_ID_1 == other.Device_ID_1
                && Domain == other.Domain
                && Installation_Date == other.Installation_Date
                && Installation_Location == other.Installation_Location
                && Installation_Type == other.Installation_Type
                && Machine_Location == other.Machine_Location
                && Notes == other.Notes
                && Oxygen_User_ID == other.Oxygen_User_ID
                && Oxygen_User_Name == other.Oxygen_User_Name
                && PC_Name == other.PC_Name
                && PC_Type == other.PC_Type
                && Product_Code == other.Product_Code
                && Query_Date == other.Query_Date
                && Query_Status == other.Query_Status
                && Region == other.Region
                && Scan_Successful == other.Scan_Successful
                && Serial_Number == other.Serial_Number
                && SideCar_ID == other.SideCar_ID
                && Source == other.Source
                && User == other.User
                && Version == other.Version
                && VM_Type == other.VM_Type
                && Windows_Installation_Date == other.Windows_Installation_Date
                && Authenticode_Valid == other.Authenticode_Valid
                && MD5_Hash == other.MD5_Hash
                && DIDv1 == other.DIDv1
                && DIDv2 == other.DIDv2
                && IP_Address == other.IP_Address
                && Description == other.Description
                && Operators == other.Operators
                && ADLM_User_Name == other.ADLM_User_Name
                && ADLM_Node_ID == other.ADLM_Node_ID
                )
            {
                // Yep, they're equal. Return true.
                return true;
            }

            // No, they're not equal, return false.
            return false;
        }

        /// <summary>
        /// Determine if this instance is equal to another of the same type.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            // Unlike the key/value report items, every field here compares with ==, which is
            // ordinal and case-sensitive, so "ACAD" and "acad" differ. A null argument or an
            // object of another type becomes null here, and the typed overload answers that with
            // false. The class is sealed, so no derived type can make the two overloads disagree.
            return Equals(obj as AutodeskScoutItem);
        }

        /// <summary>
        /// Generate a Hash Code.
        /// </summary>
        public override Int32 GetHashCode()
        {
            // The 38 field hashes are added up, and the sum easily passes the Int32 range.
            // Unchecked makes it wrap instead of throwing an OverflowException when the project
            // compiles with overflow checking on. For example, Int32.MaxValue + 1 wraps to
            // Int32.MinValue. Without this block, hashing could fail on ordinary items whenever
            // checking is enabled.
            unchecked
            {
                // Every property compared in Equals feeds in here. A field added here must also be
                // added to Equals, or two equal items could hash differently. Null strings hash as
                // String.Empty, so null and "" give the same hash even though Equals tells them
                // apart. That is a collision, not an error. Scan_Successful adds 0 for null, and
                // false also hashes to 0, so those collide too. Addition ignores order, so Domain
                // "A" with Region "B" hashes the same as Domain "B" with Region "A". String hash
                // codes are not guaranteed to match between runs or framework versions, so the
                // result should not be saved.
                return (Action ?? String.Empty).GetHashCode()
                       + (Action_Date ?? String.Empty).GetHashCode()
                       + (ADLM_Data ?? String.Empty).GetHashCode()
                       + (ADSKFLEX_License_File ?? String.Empty).GetHashCode()
                       + (Autodesk_Products ?? String.Empty).GetHashCode()
                       + (Bundle_Code ?? String.Empty).GetHashCode()
                       + (Device_ID_1 ?? String.Empty).GetHashCode()
                       + (Domain ?? String.Empty).GetHashCode()
                       + (Installation_Date ?? String.Empty).GetHashCode()
                       + (Installation_Location ?? String.Empty).GetHashCode()
                       + (Installation_Type ?? String.Empty).GetHashCode()
                       + (Machine_Location ?? String.Empty).GetHashCode()
                       + (Notes ?? String.Empty).GetHashCode()
                       + (Oxygen_User_ID ?? String.Empty).GetHashCode()
                       + (Oxygen_User_Name ?? String.Empty).GetHashCode()
                       + (PC_Name ?? String.Empty).GetHashCode()
                       + (PC_Type ?? String.Empty).GetHashCode()
                       + (Product_Code ?? String.Empty).GetHashCode()
                       + (Query_Date ?? String.Empty).GetHashCode()
                       + (Query_Status ?? String.Empty).GetHashCode()
                       + (Region ?? String.Empty).GetHashCode()
                       + (Scan_Successful == null ? 0 : Scan_Successful.GetHashCode())
                       + (Serial_Number ?? String.Empty).GetHashCode()
                       + (SideCar_ID ?? String.Empty).GetHashCode()
                       + (Source ?? String.Empty).GetHashCode()
                       + (User ?? String.Empty).GetHashCode()
                       + (Version ?? String.Empty).GetHashCode()
                       + (VM_Type ?? String.Empty).GetHashCode()
                       + (Windows_Installation_Date ?? String.Empty).GetHashCode()
                       + (Authenticode_Valid ?? String.Empty).GetHashCode()
                       + (MD5_Hash ?? String.Empty).GetHashCode()
                       + (DIDv1 ?? String.Empty).GetHashCode()
                       + (DIDv2 ?? String.Empty).GetHashCode()
                       + (IP_Address ?? String.Empty).GetHashCode()
                       + (Description ?? String.Empty).GetHashCode()
                       + (Operators ?? String.Empty).GetHashCode()
                       + (ADLM_User_Name ?? String.Empty).GetHashCode()
                       + (ADLM_Node_ID ?? String.Empty).GetHashCode()
                    ;
            }
        }
    }
}
