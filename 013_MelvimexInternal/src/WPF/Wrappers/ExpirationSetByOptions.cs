/*
 * Records who scheduled a revoke or delete, me or another, or None.
 */
namespace Melvimex.Internal.WPF.Wrappers
{
  public enum ExpirationSetByOptions
  {
    None,
    RevokeScheduledByOther,
    RevokeScheduledByMe,
    DeleteScheduledByOther,
    DeleteScheduledByMe
  }
}
