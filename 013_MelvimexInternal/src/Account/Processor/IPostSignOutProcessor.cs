namespace Melvimex.Accounts
{
    /// <summary>
    /// The account processors run after an account has signed out.
    /// </summary>
    public interface IPostSignOutProcessor : IAccountMultiProcessor
    {
    }
}
