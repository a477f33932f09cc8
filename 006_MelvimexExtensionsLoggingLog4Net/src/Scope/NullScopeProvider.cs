namespace Melvimex.Extensions.Logging.Log4Net.Scope;

using Microsoft.Extensions.Logging;

/// <summary>
/// Default implementation of IExternalScopeProvider which creates scopes without any action
/// </summary>
internal class NullScopeProvider : IExternalScopeProvider
{
    /// <summary>
    /// A single instance serves until the host supplies a real provider. Scopes pushed before then
    /// are discarded, and ForEachScope adds nothing.
    /// </summary>
    private NullScopeProvider() { }

    /// <inheritdoc />
    public void ForEachScope<TState>(Action<object?, TState> callback, TState state) { }

    /// <inheritdoc />
    public IDisposable Push(object? state) => NullScope.Instance;

    internal static NullScopeProvider Instance { get; } = new NullScopeProvider();
}
