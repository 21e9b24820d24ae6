/*
 * A registry value and its key, tagged with the publisher and package it belongs to.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class RegistryKeyItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Key { get; set; }
        public string Publisher { get; set; }
        public string Package { get; set; }
    }
}
