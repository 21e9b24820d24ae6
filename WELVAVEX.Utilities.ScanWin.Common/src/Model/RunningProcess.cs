/*
 * A running process; ids are nullable uints and the start time is nullable, so unknown values stay
 * null rather than zero.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class RunningProcess
    {
        public string Name { get; set; }
        public string ExecutablePath { get; set; }
        public string CommandLine { get; set; }
        public uint? ProcessId { get; set; }
        public uint? ParentProcessId { get; set; }
        public DateTime? CreationTime { get; set; }
    }
}
