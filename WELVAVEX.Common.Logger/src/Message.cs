using System;
using WELVAVEX.Common.Logger.Enums;

namespace WELVAVEX.Common.Logger
{
    /// <summary>
    /// One logged message; the time is taken when it is created.
    /// </summary>
    public class Message
    {
        public DateTime Time { get; set; }
        public MessageLevel Level { get; set; }
        public string Source { get; set; }
        public string MessageText { get; set; }

        public Message()
        {
        }

        public Message(MessageLevel level, string source, string message)
        {
            Time = DateTime.Now;
            Level = level;
            Source = source;
            MessageText = message;
        }
    }
}
