using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.UDApplications
{
    /// <summary>
    /// Holds the applications found on one consumer. Type defaults to Asset, the first enum value,
    /// when it is never set.
    /// </summary>
    public class AppConsumer
    {
        //
        // Summary:
        //     Gets or sets the consumer's name
        public string Name { get; set; }

        //
        // Summary:
        //     Gets or sets the consumer's type
        public ConsumerType Type { get; set; }

        //
        // Summary:
        //     Gets or sets the list of applications on this consumer.
        public IList<UDApplication> Applications { get; set; }
    }
}
