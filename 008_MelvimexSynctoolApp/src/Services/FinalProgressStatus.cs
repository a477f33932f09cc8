/*
 * Subtype marking the last status published when a sync progress ends.
 */
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.Services
{
    public class FinalProgressStatus : ProgressStatus
    {
    }
}
