using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    /// <summary>
    /// Class to define a Computer KVP Report item
    /// </summary>
    public sealed class ComputerKvpReportItem : IEquatable<ComputerKvpReportItem>
    {
        public String Computer { get; set; }

        public String Key { get; set; }

        public String Value { get; set; }

        /// <summary>
        /// Determine if this instance is equal to another of the same type.
        /// </summary>
        public Boolean Equals(ComputerKvpReportItem other)
        {
            // Check for a null value.
            if (other is null) return false;

            // All three parts must match, each with the invariant culture, ignoring case. Two
            // nulls match; null and empty do not. Items with the same key and value from different
            // computers stay distinct.
            if ((String.Equals(Computer, other.Computer, StringComparison.InvariantCultureIgnoreCase))
                && (String.Equals(Key, other.Key, StringComparison.InvariantCultureIgnoreCase))
                && (String.Equals(Value, other.Value, StringComparison.InvariantCultureIgnoreCase)))
            {
                return true;
            }

            return false;
        }

        // <inheritdoc />
        public override Boolean Equals(Object obj)
        {
            // Null or another type, including KvpReportItem, gives false.
            return Equals(obj as ComputerKvpReportItem);
        }

        // Upper-cased, so items that Equals matches ignoring case share a hash code.
        public override Int32 GetHashCode() => ClassHelper.QuickHashCode(Computer?.ToUpperInvariant(), Key?.ToUpperInvariant(), Value?.ToUpperInvariant());
    }
}
