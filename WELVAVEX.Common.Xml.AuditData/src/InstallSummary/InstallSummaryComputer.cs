using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.InstallSummary
{
    /// <summary>
    /// A computer in an install summary, together with the products found on it. IsValid accepts
    /// every instance, so Name may be blank and Products may be null.
    /// </summary>
    public class InstallSummaryComputer : IAuditDataRecord
    {

        //
        // Summary:
        //     Gets or sets a list of the installed files extracted from the Audit snapshot file
        public List<InstallSummaryComputerProduct> Products { get; set; }

        //
        // Summary:
        //     Gets or sets the name of this computer
        public string Name { get; set; }

        //
        // Summary:
        //     Gets or sets the environment of this computer
        public string Environment { get; set; }

        //
        // Summary:
        //     Gets or sets the country this computer is installed in
        public string CountryOfUse { get; set; }

        //
        // Summary:
        //     Gets or sets the hostname of this Computer
        public string Host { get; set; }

        //
        // Summary:
        //     Gets or sets the device type of this computer e.g. Laptop, Desktop, Server
        public string DeviceType { get; set; }

        //
        // Summary:
        //     Gets or sets the base name of the org type object
        public string ObjectType { get; set; }

        //
        // Summary:
        //     Gets or sets the AD container in which the computer object resides
        public string BusinessUnitPath { get; set; }

        /// <summary>
        /// Always returns true. A broken summary computer is therefore never filtered out by this
        /// check.
        /// </summary>
        public bool IsValid()
        {
            return true;
        }
    }
}
