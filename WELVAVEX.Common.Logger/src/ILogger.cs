using WELVAVEX.Common.Logger.Enums;

namespace WELVAVEX.Common.Logger
{
    /// <summary>
    /// The process-wide log that every part writes to; BasicLogger implements it.
    /// </summary>
    public interface ILogger
    {
        void LogMessage(LogTo logTo, MessageLevel level, string source, string message);
        void LogStatistic(string name, string value);
        void Save(string fileName);
        string GetAsText();
        void SaveAsText(string fileName);
    }
}
