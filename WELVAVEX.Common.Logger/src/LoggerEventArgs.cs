using System;
using WELVAVEX.Common.Logger.Enums;

namespace WELVAVEX.Common.Logger
{
    /// <summary>
    /// One screen entry, raised by BasicLogger.ScreenMessages.
    /// </summary>
    public class LoggerEventArgs : EventArgs
    {
        public MessageLevel Level { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }
        public DateTime Time { get; set; }
    }
}
