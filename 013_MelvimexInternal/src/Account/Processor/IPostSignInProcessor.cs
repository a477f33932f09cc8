namespace Melvimex.Accounts
{
    /// <summary>
    /// The account processors run after an account has signed in.
    /// </summary>
    public interface IPostSignInProcessor : IAccountMultiProcessor
    {
    }
}
