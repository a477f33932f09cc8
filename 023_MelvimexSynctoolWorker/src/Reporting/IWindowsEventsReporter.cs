namespace Melvimex.Synctool.Worker.Reporting
{
    /// <summary>
    /// Writes the run's results and logs to the Windows event log.
    /// </summary>
    interface IWindowsEventsReporter : IReporter
    {
    }
}
