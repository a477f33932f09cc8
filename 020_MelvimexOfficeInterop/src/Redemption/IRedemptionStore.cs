/*
 * Creates new Redemption RDO sessions for callers to use.
 */
using Redemption;

namespace Melvimex.Office.Interop.Redemption;

internal interface IRedemptionStore
{
    RDOSession CreateSession();
}
