/*
 * Declares an interface with two parameterless methods, one returning a string and one returning a
 * boolean.
 */
using System.DirectoryServices;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Logger.Serilog;
using WELVAVEX.Utilities.ScanWin.Common.Model;

namespace WELVAVEX.Utilities.ScanWin.DeviceDiscovery
{
    public interface IActiveDirectoryDiscovery
    {
        string GetFQDN();
        bool GetListOfComputers();
    }
}
