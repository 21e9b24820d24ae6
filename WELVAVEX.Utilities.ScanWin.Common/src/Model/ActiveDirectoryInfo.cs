/*
 * Holds a computer's Active Directory details; Computer.IsActiveDirectoryOnly relies on QueryDate
 * being set for an unscanned computer.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class ActiveDirectoryInfo
    {
        public DateTime? CreatedDate { get; set; }
        public string Description { get; set; }
        public string DistinguishedName { get; set; }
        public bool? IsEnabled { get; set; }
        public DateTime? LastLogonDate { get; set; }
        public string Location { get; set; }
        public DateTime? QueryDate { get; set; }
    }
}
