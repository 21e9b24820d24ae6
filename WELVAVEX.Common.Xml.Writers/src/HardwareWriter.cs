/*
 * Writes hardware inventory records as XML: an AuditDataHardware root with fixed header
 * attributes, OU elements grouping consecutive records that share a path, and one complete
 * Computer element per record. Open creates the writer and header, WriteRecord is called once per
 * device, and Close ends the open OU and the root. No previous computer is tracked, because each
 * Computer element is ended within the same WriteRecord call. Optional values become attributes
 * only when present, so missing data leaves no attribute rather than an empty one.
 */
using System;
using System.Globalization;
using System.Xml;
using WELVAVEX.Common.Xml.AuditData;

namespace WELVAVEX.Common.Xml.Writers
{
    using Interfaces;

    public class HardwareWriter : Writer<IHardwareDataRecord>, IWriter<IHardwareDataRecord>
    {
        /// <summary>
        /// A file that received no device is refused: the writer is flushed and closed first, so
        /// the file or stream is released, and then the exception reports the empty output.
        /// </summary>
        public override void Close()
        {
            if (!this.RecordWritten)
            {
                this.Xr.Flush();
                this.Xr.Close();

                throw new InvalidOperationException("No HardwareDataRecord written to file.");
            }

            // Ends the last OU and then the AuditDataHardware root; no Computer is open here
            // because WriteRecord ends each one.
            this.Xr.WriteEndElement();
            this.Xr.WriteEndElement();

            this.Xr.Flush();
            this.Xr.Close();
        }

        /// <summary>
        /// The file overload stores the path in the inherited Filename before writing the header.
        /// </summary>
        public override void Open(string filename, string installSource = null)
        {
            this.Xr = new XmlTextWriter(filename,System.Text.Encoding.UTF8){ Formatting = Formatting.Indented };
            Filename = filename;

            WriteHeader(installSource);
        }

        /// <summary>
        /// Leaves the inherited Filename unset, since there is no file path.
        /// </summary>
        public void Open(System.IO.Stream stream, string installSource = null)
        {
            this.Xr = new XmlTextWriter(stream, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };

            WriteHeader(installSource);
        }

        /// <summary>
        /// Starts the root element with a local-time creation stamp in round-trip "o" format and
        /// fixed version, data ID and type values; the element stays open until Close.
        /// </summary>
        private void WriteHeader(string installSource)
        {
            this.Xr.WriteStartElement("AuditDataHardware");
            this.Xr.WriteAttributeString("creationTime", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            this.Xr.WriteAttributeString("version", "4.4");
            this.Xr.WriteAttributeString("dataID", "DataExtract");
            this.Xr.WriteAttributeString("Type", "HW");
            this.Xr.WriteAttributeString("InstallSource", installSource);
        }

        public override void WriteRecord(IHardwareDataRecord hwData)
        {
            // A record with an empty device name is skipped entirely, without marking
            // RecordWritten.
            if (string.IsNullOrEmpty(hwData.DeviceName))
            {
                return;
            }

            this.RecordWritten = true;

            // A changed path ends only the previous OU, since the previous Computer is already
            // closed. "@prevBU" in PrevBu means no OU is open yet, so nothing is ended for the
            // first record. The comparison is case-sensitive, and consecutive records with the
            // same device name each get their own Computer element.
            if (hwData.BusinessUnitPath != this.PrevBu)
            {
                if (this.PrevBu == "@prevBU")
                {
                    this.PrevBu = hwData.BusinessUnitPath;
                    this.Xr.WriteStartElement("OU");
                    this.Xr.WriteAttributeString("Path", hwData.BusinessUnitPath);
                }
                else
                {
                    this.PrevBu = hwData.BusinessUnitPath;
                    this.Xr.WriteEndElement();
                    this.Xr.WriteStartElement("OU");
                    this.Xr.WriteAttributeString("Path", hwData.BusinessUnitPath);
                }
            }

            this.Xr.WriteStartElement("Computer");
            this.Xr.WriteAttributeString("Name", hwData.DeviceName);

            // String fields are written only when neither null nor empty, so an empty string
            // counts as missing.
            if (!string.IsNullOrEmpty(hwData.DomainName))
            {
                this.Xr.WriteAttributeString("Dom", hwData.DomainName);
            }

            if (!string.IsNullOrEmpty(hwData.OperatingSystem))
            {
                this.Xr.WriteAttributeString("OS", hwData.OperatingSystem);
            }

            if (!string.IsNullOrEmpty(hwData.DeviceType))
            {
                this.Xr.WriteAttributeString("Typ", hwData.DeviceType);
            }

            if (!string.IsNullOrEmpty(hwData.ServicePack))
            {
                this.Xr.WriteAttributeString("SP", hwData.ServicePack);
            }

            if (!string.IsNullOrEmpty(hwData.IPAddress))
            {
                this.Xr.WriteAttributeString("IP", hwData.IPAddress);
            }

            if (!string.IsNullOrEmpty(hwData.PhysicalOrVirtual))
            {
                this.Xr.WriteAttributeString("Vrt", hwData.PhysicalOrVirtual);
            }

            if (!string.IsNullOrEmpty(hwData.Make))
            {
                this.Xr.WriteAttributeString("Mke", hwData.Make);
            }

            if (!string.IsNullOrEmpty(hwData.Model))
            {
                this.Xr.WriteAttributeString("Mdl", hwData.Model);
            }

            if (!string.IsNullOrEmpty(hwData.SerialNumber))
            {
                this.Xr.WriteAttributeString("SN", hwData.SerialNumber);
            }

            if (!string.IsNullOrEmpty(hwData.CPUName))
            {
                this.Xr.WriteAttributeString("CNme", hwData.CPUName);
            }

            // Nullable counts and flags are written only when they have a value, and go through
            // XmlConvert so the text does not depend on the current culture.
            if (hwData.NumberPhysicalCPUs.HasValue)
            {
                this.Xr.WriteAttributeString("CPys", XmlConvert.ToString(hwData.NumberPhysicalCPUs.Value));
            }

            if (hwData.NumberLogicalCPUs.HasValue)
            {
                this.Xr.WriteAttributeString("CLog", XmlConvert.ToString(hwData.NumberLogicalCPUs.Value));
            }

            if (hwData.RAM.HasValue)
            {
                this.Xr.WriteAttributeString("RAM", XmlConvert.ToString(hwData.RAM.Value));
            }

            if (!string.IsNullOrEmpty(hwData.LastLoggedOnUser))
            {
                this.Xr.WriteAttributeString("Usr", hwData.LastLoggedOnUser);
            }

            // Dates go through GetDateTimeAsString and keep only the calendar date.
            if (hwData.LastSeenDate.HasValue)
            {
                this.Xr.WriteAttributeString("LSD", GetDateTimeAsString(hwData.LastSeenDate.Value));
            }

            if (!string.IsNullOrEmpty(hwData.Environment))
            {
                this.Xr.WriteAttributeString("Env", hwData.Environment);
            }

            if (!string.IsNullOrEmpty(hwData.PhysicalHost))
            {
                this.Xr.WriteAttributeString("PH", hwData.PhysicalHost);
            }

            if (!string.IsNullOrEmpty(hwData.CountryOfUse))
            {
                this.Xr.WriteAttributeString("Cou", hwData.CountryOfUse);
            }

            if (hwData.OSMobility.HasValue)
            {
                this.Xr.WriteAttributeString("OSm", XmlConvert.ToString(hwData.OSMobility.Value));
            }

            if (hwData.TerminalServer.HasValue)
            {
                this.Xr.WriteAttributeString("TS", XmlConvert.ToString(hwData.TerminalServer.Value));
            }

            if (!string.IsNullOrEmpty(hwData.Platform))
            {
                this.Xr.WriteAttributeString("Plt", hwData.Platform);
            }

            // The CPU speed is already text and is written unchanged.
            if (!string.IsNullOrEmpty(hwData.CPUSpeedInMHz))
            {
                this.Xr.WriteAttributeString("MHz", hwData.CPUSpeedInMHz);
            }

            if (hwData.CPUCores.HasValue)
            {
                this.Xr.WriteAttributeString("CCor", XmlConvert.ToString(hwData.CPUCores.Value));
            }

            if (hwData.CPUThreads.HasValue)
            {
                this.Xr.WriteAttributeString("CThr", XmlConvert.ToString(hwData.CPUThreads.Value));
            }

            if (hwData.BIOSDate.HasValue)
            {
                this.Xr.WriteAttributeString("BDt", GetDateTimeAsString(hwData.BIOSDate.Value));
            }

            if (!string.IsNullOrEmpty(hwData.UserSpec1))
            {
                this.Xr.WriteAttributeString("US1", hwData.UserSpec1);
            }

            if (!string.IsNullOrEmpty(hwData.UserSpec2))
            {
                this.Xr.WriteAttributeString("US2", hwData.UserSpec2);
            }

            if (!string.IsNullOrEmpty(hwData.UserSpec3))
            {
                this.Xr.WriteAttributeString("US3", hwData.UserSpec3);
            }

            if (!string.IsNullOrEmpty(hwData.UserSpec4))
            {
                this.Xr.WriteAttributeString("US4", hwData.UserSpec4);
            }

            if (!string.IsNullOrEmpty(hwData.IBMPVU))
            {
                this.Xr.WriteAttributeString("PVU", hwData.IBMPVU);
            }

            if (!string.IsNullOrEmpty(hwData.VirtualisationType))
            {
                this.Xr.WriteAttributeString("VTp", hwData.VirtualisationType);
            }

            if (hwData.MultiThreadingEnabled.HasValue)
            {
                this.Xr.WriteAttributeString("MT", XmlConvert.ToString(hwData.MultiThreadingEnabled.Value));
            }

            if (!string.IsNullOrEmpty(hwData.PrimaryUser))
            {
                this.Xr.WriteAttributeString("PUsr", hwData.PrimaryUser);
            }

            if (!string.IsNullOrEmpty(hwData.AssetLocation))
            {
                this.Xr.WriteAttributeString("Loc", hwData.AssetLocation);
            }

            if (!string.IsNullOrEmpty(hwData.Description))
            {
                this.Xr.WriteAttributeString("Desc", hwData.Description);
            }

            if (hwData.ShipDate.HasValue)
            {
                this.Xr.WriteAttributeString("Ship", GetDateTimeAsString(hwData.ShipDate.Value));
            }

            if (hwData.WarrantyStartDate.HasValue)
            {
                this.Xr.WriteAttributeString("WrSt", GetDateTimeAsString(hwData.WarrantyStartDate.Value));
            }

            if (hwData.WarrantyEndDate.HasValue)
            {
                this.Xr.WriteAttributeString("WrEd", GetDateTimeAsString(hwData.WarrantyEndDate.Value));
            }

            // Ending the Computer here leaves only the OU open between calls.
            this.Xr.WriteEndElement();
        }

        /// <summary>
        /// Formats with the invariant culture as four-digit year, month and day separated by
        /// hyphens; the time of day is dropped.
        /// </summary>
        private string GetDateTimeAsString(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
