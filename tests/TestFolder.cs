/*
 * Creates a new, empty directory under the system temp path, unique per call through a GUID.
 */
using System;
using System.IO;

namespace ScanWin.Tests
{
    internal static class TestFolder
    {
        public static string Create()
        {
            var dir = Path.Combine(Path.GetTempPath(), "scanwin-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
