/*
 * Creates the reporting objects, each one bound to the given settings and sharing this factory's
 * registry.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Reporting.Reporters;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Reporting
{
    /// <summary>
    /// Explicit interface implementations let this one factory serve IReporter and the five
    /// reporter and emailer interfaces, each through its own Create method.
    /// </summary>
    internal class ReportingFactory : FactoryBase<IReporter>, IFactory<IEmailer>, IFactory<IEmailReporting>, IFactory<IWindowsEventsReporter>, IFactory<ISummaryReporter>, IFactory<IFileReporter>
    {
        public override IReporter Create(SyncSettings settings) => new Reporter(settings, _factories);

        IEmailReporting IFactory<IEmailReporting>.Create(SyncSettings settings) => new EmailReporting(settings, _factories);

        IEmailer IFactory<IEmailer>.Create(SyncSettings settings) => new Emailer(settings, _factories);

        IWindowsEventsReporter IFactory<IWindowsEventsReporter>.Create(SyncSettings settings) => new WindowsEventsReporting(settings, _factories);

        ISummaryReporter IFactory<ISummaryReporter>.Create(SyncSettings settings) => new SummaryReporter(settings, _factories);

        /// <summary>
        /// The file reporter is the only one that also receives the factory's logger.
        /// </summary>
        IFileReporter IFactory<IFileReporter>.Create(SyncSettings settings) => new FileReporter(settings, _logger, _factories);
    }
}
