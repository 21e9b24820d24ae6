namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Audit data record interface definition
    public interface IAuditDataRecord
    {
        //
        // Summary:
        //     Gets or sets the AD container in which the computer object resides
        string BusinessUnitPath { get; set; }

        /// <summary>
        /// Tells whether the record holds enough data to be used. Each record type sets its own
        /// rule, ranging from one required field to none.
        /// </summary>
        bool IsValid();
    }
}
