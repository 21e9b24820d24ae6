namespace WELVAVEX.Common.Logger.Enums
{
    /// <summary>
    /// Where an entry goes. The parts name File and Screen together, and the screen alone, in
    /// several ways: those names are the values BasicLogger tests for.
    /// </summary>
    public enum LogTo
    {
        File,
        Screen,
        Both,
        AllLogs = Both,
        FileAndConsole = Both,
        Console_File_LogModule = Both,
        UI = Screen,
        Console = Screen
    }
}
