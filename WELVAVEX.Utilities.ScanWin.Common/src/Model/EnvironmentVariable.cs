/*
 * An environment variable's name and its value, both as text.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class EnvironmentVariable
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
