/*
 * Product, serial and version details decoded from a file; FileInformation keeps a list of these,
 * one per decoded item.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class FileDecodedContents
    {
        public string DecodedContentType { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Product { get; set; }
        public string Serial { get; set; }
        public string Version { get; set; }
        public string ProductCode { get; set; }
    }
}
