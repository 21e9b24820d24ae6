/*
 * Totals for the run's summary: asset counts by scan outcome, licence findings, first and last
 * scan, and scanner version. FirstScan and LastScan are not nullable, so when unset they read
 * DateTime.MinValue.
 */
using System;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    public class SummaryItem
    {
        public int AssetsDiscovered { get; set; }
        public int AssetsInventoried { get; set; }
        public int AssetsNotInventoried { get; set; }
        public int AssetsInventoriedWithErrors { get; set; }
        public int AssetsWithInstalls { get; set; }
        public int AssetWithUninstalls { get; set; }
        public int AssetsWithBorrowedLicense { get; set; }
        public int LicenseServersBorrowedCount { get; set; }
        public int TeamcenterConsumerViolationsCount { get; set; }
        public bool TeamcenterReportsCollected { get; set; }
        public DateTime FirstScan { get; set; }
        public DateTime LastScan { get; set; }
        public string ScanWinVersion { get; set; }
    }
}
