namespace WELVAVEX.Common.Logger.Serilog
{
    /// <summary>
    /// The name under which the parts take the process-wide logger: it is BasicLogger.Instance.
    /// </summary>
    public static class Serilogger
    {
        public static ILogger Instance => BasicLogger.Instance;
    }
}
