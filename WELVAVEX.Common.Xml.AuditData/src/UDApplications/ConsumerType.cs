using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.UDApplications
{
    /// <summary>
    /// The kind of consumer on which applications were found.
    /// </summary>
    public enum ConsumerType
    {
        /// <summary>
        /// A non-user based asset consumer.
        /// </summary>
        Asset,
        /// <summary>
        /// A user based consumer.
        /// </summary>
        User
    }
}
