/*
 * Holds a worksheet's name with its first and last row and column numbers, as
 * GetWorksheetDimension returns.
 */
namespace WELVAVEX.Common.Utilities.Helpers.ExcelHelper
{
    public class WorksheetDimension
    {
        public string WorksheetName { get; set; } = string.Empty;
        public int FirstRow { get; set; }
        public int LastRow { get; set; }
        public int FirstColumn { get; set; }
        public int LastColumn { get; set; }
    }
}
