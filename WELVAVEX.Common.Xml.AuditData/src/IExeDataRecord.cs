using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Installed Exe audit data record
    public interface IExeDataRecord : IAuditDataRecord
    {

        //
        // Summary:
        //     Gets or sets the name of the device (computer name)
        string ComputerName { get; set; }

        //
        // Summary:
        //     Gets or sets the drive letter of the drive on which this file exists
        string DriveLetter { get; set; }

        //
        // Summary:
        //     Gets or sets the directory path for this exe file (not including the drive letter)
        // e.g. for the exe file with full path of C:\Temp\Test\calc.exe would be \Temp\Test
        string FilePath { get; set; }

        //
        // Summary:
        //     Gets or sets the name of the exe file
        string FileName { get; set; }

        //
        // Summary:
        //     Gets or sets the file size of this exe file in KB
        long FileSize { get; set; }

        //
        // Summary:
        //     Gets or sets the date this exe file
        DateTime FileDate { get; set; }

        //
        // Summary:
        //     Gets or sets the product name mapped to this computer
        string Product { get; set; }

        //
        // Summary:
        //     Gets or sets the name of the manufacturer
        string Manufacturer { get; set; }

        //
        // Summary:
        //     Gets or sets the version of the Application
        string Version { get; set; }

        //
        // Summary:
        //     Gets or sets the description of the exe file
        string Description { get; set; }

    }
}
