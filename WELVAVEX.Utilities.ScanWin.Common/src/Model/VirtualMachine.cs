/*
 * A virtual machine with its virtual CPU count, enabled flag and optional install date.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class VirtualMachine
    {
        public string Name { get; set; }
        public int vCpuCount { get; set; }
        public bool Enabled { get; set; }
        public DateTime? InstallDate { get; set; }
    }
}
