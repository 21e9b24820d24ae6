/*
 * Writes user audit records as indented UTF-8 XML under an AuditDataUsers root, using the state
 * shared through Writer: the XmlTextWriter Xr, the RecordWritten flag and the PrevBu marker. A
 * caller must call one Open overload, then WriteRecord for each user, then Close. WriteRecord puts
 * each User element inside an OU element and starts a new OU whenever BusinessUnitPath differs
 * from the previous written record's, so only consecutive records with the same path share an OU.
 * Close ends the open OU and the root, or throws if no record was written.
 */
using System;
using System.Text;
using WELVAVEX.Common.Xml.AuditData;
using System.Xml;
using WELVAVEX.Common.Xml.Writers.Interfaces;
using System.Globalization;
using System.IO;
using WELVAVEX.Common.Xml.Writers.HelperUtilities;

namespace WELVAVEX.Common.Xml.Writers
{
    /// <summary>
    /// Provides object-level methods for writing UserData to file.
    /// </summary>
    public class UserWriter : Writer<IUserDataRecord>, IWriter<IUserDataRecord>
    {
        /// <summary>
        /// Closes the current file.
        /// </summary>
        public override void Close()
        {
            // When nothing was written, the writer is still flushed and closed before the
            // InvalidOperationException reaches the caller.
            if (!this.RecordWritten)
            {
                Xr.Flush();
                Xr.Close();
                throw new InvalidOperationException("No UserDataRecord written to file.");
            }

            // Two end elements here rather than the base class's three: one for the OU that
            // WriteRecord opened last, one for the root.
            Xr.WriteEndElement(); // close OU node
            Xr.WriteEndElement(); // close AuditDataUsers node
            Xr.Flush();
            Xr.Close();   
        }

        /// <summary>
        /// Opens a specified file for writing UserData records to.
        /// </summary>
        /// <param name="filename">The file to write to.</param>
        /// <param name="installSource">InstallSource to be used in the AuditDataUsers node. Leave null if this is not required.</param>
        public override void Open(string filename, string installSource = null)
        {
            // The file overload stores Filename; the stream overload below does not, and writes a
            // creationTime attribute instead.
            Xr = new XmlTextWriter(filename, Encoding.UTF8) { Formatting = Formatting.Indented };
            Filename = filename;
            Xr.WriteStartElement("AuditDataUsers");
            // A null installSource is written as an empty value, so the InstallSource attribute is
            // always present.
            Xr.WriteAttributeString("InstallSource", installSource ?? "");
            Xr.WriteAttributeString("version", "2.0");
        }
        
        /// <summary>
        /// Opens an IO.Stream for writing UserData records to.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="installSource">InstallSource to be used in the AuditDataUsers node. Leave null if this is not required.</param>
        public void Open(Stream stream, string installSource = null)
        {
            Xr = new XmlTextWriter(stream, Encoding.UTF8) {Formatting = Formatting.Indented};
            Xr.WriteStartElement("AuditDataUsers");
            // DateTime.Now in the round-trip "o" format with invariant culture, so the value
            // carries the local UTC offset.
            Xr.WriteAttributeString("creationTime", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            Xr.WriteAttributeString("version", "2.0");
            Xr.WriteAttributeString("InstallSource", installSource ?? "");
        }

        /// <summary>
        /// Writes an IUserDataRecord to the currently open file.
        /// </summary>
        /// <param name="userData">The IUserDataRecord to write.</param>
        public override void WriteRecord(IUserDataRecord userData)
        {
            // Records without a Name are skipped and do not set RecordWritten, so a run of only
            // nameless records still makes Close throw.
            if (String.IsNullOrEmpty(userData.Name)) { return; }

            RecordWritten = true;

            // PrevBu holds the path of the open OU; the "@prevBU" value set in Writer means none
            // is open yet. Example: paths A, A, B give OU A holding two users, then OU B holding
            // one; paths A, B, A give three OU elements.
            if (userData.BusinessUnitPath != PrevBu)
            {
                if (PrevBu == "@prevBU")
                {
                    PrevBu = userData.BusinessUnitPath;
                    Xr.WriteStartElement("OU");
                    Xr.WriteAttributeString("Path", userData.BusinessUnitPath);
                }
                else
                {
                    // The previous OU is ended before the next starts, so OU elements never nest.
                    PrevBu = userData.BusinessUnitPath;
                    Xr.WriteEndElement();
                    Xr.WriteStartElement("OU");
                    Xr.WriteAttributeString("Path", userData.BusinessUnitPath);
                }
            }

            Xr.WriteStartElement("User");
            Xr.WriteAttributeString("Name", userData.Name);

            // Each optional attribute is left out when null or empty rather than written blank.
            if (!String.IsNullOrEmpty(userData.FirstName)) Xr.WriteAttributeString("FirstName", userData.FirstName);
            if (!String.IsNullOrEmpty(userData.LastName)) Xr.WriteAttributeString("LastName", userData.LastName);
            if (!String.IsNullOrEmpty(userData.DistinguishedName)) Xr.WriteAttributeString("DN", userData.DistinguishedName);
            if (!String.IsNullOrEmpty(userData.CountryOfUse)) Xr.WriteAttributeString("Country", userData.CountryOfUse);
            if (!String.IsNullOrEmpty(userData.EmployeeId)) Xr.WriteAttributeString("EmpID", userData.EmployeeId);
            if (!String.IsNullOrEmpty(userData.Company)) Xr.WriteAttributeString("Company", userData.Company);
            if (!String.IsNullOrEmpty(userData.Department)) Xr.WriteAttributeString("Dept", userData.Department);
            if (!String.IsNullOrEmpty(userData.Manager)) Xr.WriteAttributeString("Mgr", userData.Manager);
            if (!String.IsNullOrEmpty(userData.JobTitle)) Xr.WriteAttributeString("Job", userData.JobTitle);
            if (!String.IsNullOrEmpty(userData.EmailAddress)) Xr.WriteAttributeString("Email", userData.EmailAddress);
            if (!String.IsNullOrEmpty(userData.TelephoneNumber)) Xr.WriteAttributeString("Phone", userData.TelephoneNumber);
            // Only the date part is kept, as yyyy-MM-dd in invariant culture.
            if (userData.LastSeenDate.HasValue) Xr.WriteAttributeString("LSD", userData.LastSeenDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            if (!String.IsNullOrEmpty(userData.Accounts)) Xr.WriteAttributeString("Accounts", userData.Accounts);
            if (!String.IsNullOrEmpty(userData.Address1)) Xr.WriteAttributeString("Addr1", userData.Address1);
            if (!String.IsNullOrEmpty(userData.Address2)) Xr.WriteAttributeString("Addr2", userData.Address2);
            if (!String.IsNullOrEmpty(userData.City)) Xr.WriteAttributeString("City", userData.City);
            if (!String.IsNullOrEmpty(userData.PostCode)) Xr.WriteAttributeString("PostCode", userData.PostCode);
            if (!String.IsNullOrEmpty(userData.UserSpec1)) Xr.WriteAttributeString("US1", userData.UserSpec1);
            if (!String.IsNullOrEmpty(userData.UserSpec2)) Xr.WriteAttributeString("US2", userData.UserSpec2);
            if (!String.IsNullOrEmpty(userData.UserSpec3)) Xr.WriteAttributeString("US3", userData.UserSpec3);
            if (!String.IsNullOrEmpty(userData.UserSpec4)) Xr.WriteAttributeString("US4", userData.UserSpec4);
            if (!String.IsNullOrEmpty(userData.AssetLocation)) Xr.WriteAttributeString("Loc", userData.AssetLocation);
            if (!String.IsNullOrEmpty(userData.Office)) Xr.WriteAttributeString("Office", userData.Office);
            // Written only when set, as lower-cased text, so a value whose text is True becomes
            // true.
            if (userData.IsDisabled != null) Xr.WriteAttributeString("IsDisabled", userData.IsDisabled.ToString().ToLower());
            if (userData.IsAdmin != null) Xr.WriteAttributeString("IsAdmin", userData.IsAdmin.ToString().ToLower());

            // Only the User element ends here; the OU stays open for following records with the
            // same path.
            Xr.WriteEndElement(); // User node
        }

    }
}
