/*
 * Adds an asynchronous test mail with a bool result to the IReporter reporting contract.
 */
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.Worker.Reporting
{
    interface IEmailReporting : IReporter
    {
        Task<bool> SendTestMail(ISyncProgress progress);
    }
}
