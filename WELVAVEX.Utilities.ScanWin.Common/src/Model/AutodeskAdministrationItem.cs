/*
 * One Autodesk administration value with its Org and XPath, kept in AutodeskSuite.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class AutodeskAdministrationItem
    {
        public string Org { get; set; }
        public string Value { get; set; }
        public string XPath { get; set; }
    }
}
