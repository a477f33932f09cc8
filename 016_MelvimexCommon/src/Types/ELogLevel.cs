namespace Melvimex.Common.Types
{
    /// <summary>
    /// Levels of the legacy logger, from the most detailed to the most severe.
    /// </summary>
    public enum ELogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
