namespace Melvimex.Internal
{
    /// <summary>
    /// A service that is set up once by an explicit call after it has been registered.
    /// </summary>
    public interface IInitializable
    {
        void Initialize();
    }
}
