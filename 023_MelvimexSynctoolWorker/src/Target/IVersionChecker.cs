/*
 * Checks a version asynchronously and returns a VersionCheckResult; the bool withError flag is
 * supplied on each call.
 */
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Target
{
    interface IVersionChecker
    {
        Task<VersionCheckResult> Check(ISyncProgress progress, bool withError);
    }
}
