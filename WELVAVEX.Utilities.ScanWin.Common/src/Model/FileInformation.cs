/*
 * A file found on a computer, with its path, publisher and date found. FileContents is typed
 * object, so it can hold a value of any type, and DecodedContents starts empty.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class FileInformation
    {
        public string Publisher { get; set; }
        public string Description { get; set; }
        public DateTime? DateFound { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public object FileContents { get; set; }
        public List<FileDecodedContents> DecodedContents { get; set; } = new List<FileDecodedContents>();
    }
}
