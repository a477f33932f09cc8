namespace Melvimex.Extensions.Logging;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

/// <summary>
/// Pushes <see cref="TelemetryScopeProviderOptions.Properties"/> as a scope. The scope stays on the current
/// flow (it is never disposed), so it is pushed at most once per flow; properties added to the options later
/// show up in it, because the dictionary itself is the scope.
/// </summary>
internal class TelemetryScopeProvider : ITelemetryScopeProvider
{
    private readonly IOptions<TelemetryScopeProviderOptions> _options;
    private IExternalScopeProvider? _scopeProvider;

    public TelemetryScopeProvider(IOptions<TelemetryScopeProviderOptions> options)
    {
        _options = options;
    }

    public void SetScopeProvider(IExternalScopeProvider scopeProvider)
    {
        _scopeProvider = scopeProvider;
    }

    public void Add()
    {
        var scopeProvider = _scopeProvider;
        if (scopeProvider == null)
        {
            return;
        }

        var properties = _options.Value.Properties;
        var isPresent = false;
        scopeProvider.ForEachScope((scope, _) => isPresent |= ReferenceEquals(scope, properties), (object?)null);

        if (!isPresent)
        {
            scopeProvider.Push(properties);
        }
    }
}
