/*
 * Declares one call that syncs sent items for a given account.
 */
using Melvimex.Internal.Models.Interfaces;
 
namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface ISyncSentItemsOperations
    {
        void SyncSentItemsWithMelvimex(IMelvimexAccount account);
    }
}
