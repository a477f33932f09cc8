namespace Melvimex.Accounts
{
    /// <summary>
    /// Work run on an account after it has been removed.
    /// </summary>
    public interface IPostRemoveProcessor : IAccountProcessor
    {
    }
}
