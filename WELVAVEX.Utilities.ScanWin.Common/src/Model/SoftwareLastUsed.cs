/*
 * When a program file was last used, with its product details, path and size. FileExists is a
 * plain bool, while LastUsed and FileSize stay null when unknown.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class SoftwareLastUsed
    {
        public DateTime? LastUsed { get; set; }
        public bool FileExists { get; set; }
        public string Publisher { get; set; }
        public string Product { get; set; }
        public string FileName { get; set; }
        public long? FileSize { get; set; }
        public string Version { get; set; }
        public string FilePath { get; set; }
        public string Description { get; set; }
        public string PrefetchFileName { get; set; }
    }
}
