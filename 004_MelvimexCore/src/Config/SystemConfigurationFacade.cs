/*
 * Exposes the current SystemConfiguration by resolving IOptionsMonitor through MelvimexCore on
 * each access, for code that cannot take it by injection.
 */
using Microsoft.Extensions.Options;
using Melvimex.Common;
using Melvimex.Configuration;

namespace Melvimex.Core.Config;

public static class SystemConfigurationFacade
{
  /// <summary>
  /// Use IOptionsMonitor<SystemConfiguration> instead.
  /// </summary>
  [System.Obsolete("Use IOptionsMonitor<SystemConfiguration> instead.")]
  public static Melvimex.Configuration.SystemConfiguration CurrentValue => MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>().CurrentValue;

}
