using Melvimex.Http;

namespace Melvimex.Accounts
{
    // A non-PI view of the account.
    public interface INonPIAccount : ITokenOwner
    {
        /// <summary>
        /// Keep personal data, such as EmailAddress or Username, out of this non-PI view.
        /// </summary>
        string AccountId { get; }

        string Domain { get; }

        AccountMode AccountMode { get; }
    }
}
