namespace Melvimex.Synctool.Worker.Reporting
{
    /// <summary>
    /// Writes the run's results and logs to a report file.
    /// </summary>
    interface IFileReporter : IReporter
    {
    }
}
