namespace WELVAVEX.Common.Logger
{
    /// <summary>
    /// One named statistic of the run.
    /// </summary>
    public class Statistic
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public Statistic()
        {
        }

        public Statistic(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
