namespace WELVAVEX.Common.Utilities.Helpers
{
    public static class ClassHelper
    {
        /// <summary>
        /// Combines the hash codes of the values; a null counts as zero.
        /// </summary>
        public static int QuickHashCode(params object[] values)
        {
            unchecked
            {
                int hash = 17;
                foreach (var value in values)
                {
                    hash = hash * 23 + (value?.GetHashCode() ?? 0);
                }
                return hash;
            }
        }
    }
}
