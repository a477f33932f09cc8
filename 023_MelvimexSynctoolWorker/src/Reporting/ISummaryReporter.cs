namespace Melvimex.Synctool.Worker.Reporting
{
    /// <summary>
    /// Reports a short summary of the run.
    /// </summary>
    interface ISummaryReporter : IReporter
    {
    }
}
