namespace Melvimex.Extensions.Logging;

using Microsoft.Extensions.Logging;

/// <summary>
/// Adds the telemetry properties (<see cref="TelemetryScopeProviderOptions.Properties"/>) as a scope, so every
/// logged event carries them.
/// </summary>
public interface ITelemetryScopeProvider
{
    /// <summary>
    /// Sets the scope provider the telemetry scope is pushed on.
    /// </summary>
    void SetScopeProvider(IExternalScopeProvider scopeProvider);

    /// <summary>
    /// Pushes the telemetry scope when the current scopes don't hold it yet.
    /// </summary>
    void Add();
}
