/*
 * Types an ESI evidence file, adding nothing to the base hash and sources.
 */
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.UDApplications
{
    public class UDEsiFile : BaseEvidenceFile
    {
    }
}
