using System;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Installed Exe audit record
    //
    public class ExeDataRecord : IExeDataRecord, IAuditDataRecord
    {
        public string ComputerName { get; set; }

        public string DriveLetter { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public DateTime FileDate { get; set; }

        public string Product { get; set; }

        public string Manufacturer { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        //
        // Summary:
        //     Gets or sets the AD container that this computer object resides within.
        public string BusinessUnitPath { get; set; }

        /// <summary>
        /// An exe record needs the computer and the file it names.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(this.ComputerName) && !string.IsNullOrEmpty(this.FileName);
        }
    }
}
