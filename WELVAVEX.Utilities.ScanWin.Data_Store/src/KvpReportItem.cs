using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    /// <summary>
    /// Class to define a KVP Report item.
    /// </summary>
    public sealed class KvpReportItem : IEquatable<KvpReportItem>
    {
        /// <summary>
        /// The KVP Report item key.
        /// </summary>
        public String Key { get; set; }

        /// <summary>
        /// The KVP Report item value.
        /// </summary>
        public String Value { get; set; }

        /// <summary>
        /// Determine if this instance is equal to another of the same type.
        /// </summary>
        public Boolean Equals(KvpReportItem other)
        {
            // Check for a null value.
            if (other is null) return false;

            // Key and Value both compare with the invariant culture, ignoring case, so "Name"/"x"
            // equals "NAME"/"X". Two null keys match each other, but a null key does not match an
            // empty one.
            if ((String.Equals(Key, other.Key, StringComparison.InvariantCultureIgnoreCase))
                && (String.Equals(Value, other.Value, StringComparison.InvariantCultureIgnoreCase)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determine if this instance is equal to another of the same type.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            // Null or any other type becomes null here, and so compares unequal.
            return Equals(obj as KvpReportItem);
        }

        /// <summary>
        /// Upper-cased, so items that Equals matches ignoring case share a hash code.
        /// </summary>
        public override Int32 GetHashCode() => ClassHelper.QuickHashCode(Key?.ToUpperInvariant(), Value?.ToUpperInvariant());
    }
}
