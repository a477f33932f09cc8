namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// Creates a client for the backend API; callers cast it to the client type they use.
    /// </summary>
    public interface IApiClientFactory
    {
        object Create();
    }
}
