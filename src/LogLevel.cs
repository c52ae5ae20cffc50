namespace InstalledPrograms
{
    /// <summary>
    /// Severity of a log entry; Logger prints its name.
    /// </summary>
    internal enum LogLevel
    {
        Error,
        Control
    }
}
