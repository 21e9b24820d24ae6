/*
 * Holds one run's messages and statistics in two lists kept in insertion order, inside a single
 * shared instance, and writes them out as XML. The attributes name the DataExtractLogs root and
 * the statistics and logs arrays. LastMessage and LastStatistic are read-only, so XmlSerializer
 * leaves them out.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Logger
{
    [XmlRoot("DataExtractLogs")]
    public class MessagesAndStatistics
    {
        [XmlArray("statistics")]
        [XmlArrayItem(typeof(Statistic), ElementName = "statistic")]
        public List<Statistic> Statistics { get; private set; }

        [XmlArray("logs")]
        [XmlArrayItem(typeof(Message), ElementName = "log")]
        public List<Message> Messages { get; private set; }

        private static MessagesAndStatistics instance;
        private Message lastMessage;
        private Statistic lastStatistic;

        public Message LastMessage => lastMessage;

        public Statistic LastStatistic => lastStatistic;

        private MessagesAndStatistics()
        {
            Messages = new List<Message>();
            Statistics = new List<Statistic>();
        }

        /// <summary>
        /// Created lazily without a lock. BasicLogger first reaches it from its constructor, under
        /// its own instance lock.
        /// </summary>
        public static MessagesAndStatistics Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MessagesAndStatistics();
                }
                return instance;
            }
        }

        public void AddMessage(Enums.MessageLevel level, string source, string message)
        {
            Message m = new Message(level, source, message);
            Messages.Add(m);
            lastMessage = m;
        }

        public void AddStatistic(string name, string value)
        {
            Statistic s = new Statistic(name, value);
            Statistics.Add(s);
            lastStatistic = s;
        }

        /// <summary>
        /// Replaces the lists instead of emptying them, so a list reference taken earlier keeps its
        /// old entries.
        /// </summary>
        public void Clear()
        {
            Messages = new List<Message>();
            Statistics = new List<Statistic>();
        }

        public void Serialize(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MessagesAndStatistics));

            // StreamWriter creates the file, or overwrites it if it already exists.
            using (TextWriter writer = new StreamWriter(filename))
            {
                // Serializes the shared Instance, which is this same object because the
                // constructor is private.
                serializer.Serialize(writer, Instance);
            }
        }
    }
}
