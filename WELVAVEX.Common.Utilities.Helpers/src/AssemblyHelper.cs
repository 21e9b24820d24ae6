using System;
using System.IO;
using System.Reflection;

namespace WELVAVEX.Common.Utilities.Helpers
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// The folder that holds this assembly, which is the program's folder.
        /// </summary>
        public static string GetExecutingAssemblyPath()
        {
            return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        }
    }
}
