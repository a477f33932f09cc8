/*
 * Keeps one process-wide holder for the current SystemConfiguration and for a separate defaults
 * object. Initialize must run before GetDefaults. It subscribes to the options monitor so that
 * Current follows later reloads, and it binds the "SystemConfigurationDefaults" section on its
 * own. Change does not apply the action itself: it wraps it in event args and raises Changed on a
 * thread-pool thread, so Change returns before any handler runs.
 */
using System;
using System.Threading;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Melvimex.Configuration;

public class SystemConfigurationManager
{
    /// <summary>
    /// Lazy's default mode builds the instance once, on the first read of Instance, even when
    /// several threads ask at once.
    /// </summary>
    private static readonly Lazy<SystemConfigurationManager> _lazy = new(() => new SystemConfigurationManager());
    private IOptionsMonitor<SystemConfiguration> _optionsMonitor;
    private SystemConfiguration _systemConfigurationDefaults;

    public static SystemConfigurationManager Instance => _lazy.Value;

    [Obsolete("Only for use with the XmlConfigurationProvider")]
    public SystemConfiguration Current { get; set; } = new();

    public event EventHandler<SystemConfigurationChangeEventArgs> Changed;

    public void Change(Action<SystemConfiguration> configure)
    {
        OnChanged(new SystemConfigurationChangeEventArgs(configure));
    }

    public SystemConfiguration GetDefaults()
    {
        // The defaults stay null until Initialize has run.
        return _systemConfigurationDefaults ?? throw new InvalidOperationException("SystemConfigurationManager has not been initialized. Call Initialize first.");
    }

    internal void OnChanged(SystemConfigurationChangeEventArgs e)
    {
        // The caller never waits for handlers, so they may run after Change has returned.
        ThreadPool.QueueUserWorkItem(_ => Changed?.Invoke(this, e));
    }

    public void Initialize(IOptionsMonitor<SystemConfiguration> optionsMonitor, IConfiguration configuration)
    {
        _optionsMonitor = optionsMonitor;
        // Reloads after this point replace Current; the next line covers the value that already
        // exists.
        _optionsMonitor.OnChange(config => Current = config);
        Current = _optionsMonitor.CurrentValue;

        // A separate, short-lived container binds the defaults section apart from the monitored
        // options.
        _systemConfigurationDefaults = new ServiceCollection()
            .Configure<SystemConfiguration>(configuration.GetSection("SystemConfigurationDefaults"))
            .BuildServiceProvider()
            .GetRequiredService<IOptions<SystemConfiguration>>().Value;
    }
    
    [Obsolete("DO NOT USE! Only here for legacy reasons, use IOptionsMonitor<SystemConfiguration> instead.")]
    public SystemConfiguration Get()
    {
        return Current;
    }
}
