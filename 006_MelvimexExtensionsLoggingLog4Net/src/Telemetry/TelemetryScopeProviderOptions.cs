namespace Melvimex.Extensions.Logging;

/// <summary>
/// The telemetry properties added to each logged event.
/// </summary>
public class TelemetryScopeProviderOptions
{
    public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
}
