/*
 * Per-sheet settings: optional protection password, with header underscore replacement on by
 * default.
 */
namespace WELVAVEX.Common.Utilities.Helpers.ExcelHelper
{
    public class SheetOptions
    {
        public string SheetPassword { get; set; }

        public bool ReplaceUnderscoresInHeaders { get; set; } = true;
    }
}
