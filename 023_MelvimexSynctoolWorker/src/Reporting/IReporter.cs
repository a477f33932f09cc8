/*
 * Asynchronously reports update results together with the collected status and error log entries,
 * taking a progress object like the other pipeline steps.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Reporting
{
    interface IReporter
    {
        Task Report(UpdateResults results, List<ProgressLogData> statusLog, List<ProgressErrorLogData> errorLog, ISyncProgress progress);
    }
}
