/*
 * Binds SystemConfiguration to an in-memory section through an options monitor, gives the monitor
 * and the raw configuration to the manager's singleton, then changes both sections and reloads.
 * Current is expected to follow the reload, while GetDefaults keeps the value it had at first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Melvimex.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace Melvimex.Tests.Foundation
{
	public class ConfigurationSystemConfigurationTests
	{
		[Fact]
		public void CurrentFollowsReloadsWhileDefaultsStayAsFirstBound()
		{
			var configuration = new ConfigurationBuilder()
				.AddInMemoryCollection(new Dictionary<string, string>
				{
					["SystemConfiguration:FirstTime"] = "false",
					["SystemConfigurationDefaults:FirstTime"] = "true",
				})
				.Build();
			var monitor = new ServiceCollection()
				.Configure<SystemConfiguration>(configuration.GetSection("SystemConfiguration"))
				.BuildServiceProvider()
				.GetRequiredService<IOptionsMonitor<SystemConfiguration>>();
			// Instance is one object per process, so Initialize here affects anything else in the
			// same run that uses it.
			var manager = SystemConfigurationManager.Instance;

			manager.Initialize(monitor, configuration);
			Assert.False(manager.Current.FirstTime);
			Assert.True(manager.GetDefaults().FirstTime);

			// Both values flip: after Reload, Current reads true from the monitor, but defaults
			// still read true rather than the new false.
			configuration["SystemConfiguration:FirstTime"] = "true";
			configuration["SystemConfigurationDefaults:FirstTime"] = "false";
			configuration.Reload();

			Assert.True(manager.Current.FirstTime);
			Assert.True(manager.GetDefaults().FirstTime);
		}
	}
}
