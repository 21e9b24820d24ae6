using System;

namespace WELVAVEX.Common.SecureApp
{
    public class SecureAppKey
    {
        public string Product { get; set; }
        public bool IsPerpetual { get; set; }
        public DateTimeOffset? Expiry { get; set; }

        /// <summary>
        /// Perpetual keys ignore Expiry; a non-perpetual key with no Expiry is never valid.
        /// </summary>
        public bool IsValid()
        {
            // if perpetual return true
            if (IsPerpetual)
            {
                return true;
            }
            
            // if not perpetual, expiry must be set and >= today date
            if (Expiry != null && Expiry >= DateTime.UtcNow.Date)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Checks if the IsValid for the given product. Product comparison is case-insensitive.
        /// </summary>
        /// <param name="product">The given product to check for.</param>
        /// <returns>true if valid and product name matches case-insensitive otherwise false</returns>
        public bool IsValid(string product)
        {
            // Null on either side fails rather than matching, so a key without a Product never
            // passes this check.
            if (product == null)
                return false;

            if (Product == null)
                return false;

            return IsValid() && Product.Equals(product, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
