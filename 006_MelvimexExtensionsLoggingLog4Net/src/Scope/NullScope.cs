/*
 * Shared do-nothing disposable that NullScopeProvider returns for each pushed scope.
 */
namespace Melvimex.Extensions.Logging.Log4Net.Scope;

internal sealed class NullScope : IDisposable
{
    private NullScope() { }

    public void Dispose() { }

    internal static NullScope Instance { get; } = new NullScope();
}
