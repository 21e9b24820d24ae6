/*
 * One SQL Server instance: name, edition, version, service pack, language and paths. IsClustered
 * is nullable, so unknown is not read as false.
 */
namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class SqlInstance
    {
        public string ProductNameFromVersion { get; set; }
        public string InstanceName { get; set; }
        public string Edition { get; set; }
        public string Version { get; set; }
        public string ServicePack { get; set; }
        public bool? IsClustered { get; set; }
        public string LanguageCode { get; set; }
        public string InstallPath { get; set; }
        public string DataPath { get; set; }
    }
}
