namespace WELVAVEX.Common.Logger.Enums
{
    /// <summary>
    /// The level of a logged message; Warn and Information are other names of Warning and Info.
    /// </summary>
    public enum MessageLevel
    {
        Critical,
        Error,
        Warning,
        Warn = Warning,
        Info,
        Information = Info,
        Normal,
        Application,
        Verbose,
        Debug
    }
}
