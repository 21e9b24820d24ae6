/*
 * Contract for opening a file or stream, then writing InstallSummaryComputer records to it.
 */
using WELVAVEX.Common.Xml.AuditData.InstallSummary;
using System.IO;

namespace WELVAVEX.Common.Xml.Writers.Interfaces
{
    public interface IInstallSummaryWriter
    {
        void Open(string filename);
        void Open(Stream stream);

        void WriteRecord(InstallSummaryComputer installSummary);
    }
}
