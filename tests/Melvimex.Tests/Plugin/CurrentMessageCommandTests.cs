using System;
using System.ComponentModel;
using System.Threading.Tasks;
using MediatR;
using Melvimex.Accounts;
using Melvimex.Collections;
using Melvimex.Common.Interfaces;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Legacy;
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;
using Melvimex.Office.Interop.Messages;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.CurrentMessage;
using Melvimex.OfficePlugin.DependencyInjection;
using Melvimex.Rules;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Office.Interop.Outlook.InMemory;
using Xunit;
using SystemConfiguration = Melvimex.Configuration.SystemConfiguration;

namespace Melvimex.Tests.Plugin
{
#pragma warning disable CS0618 // the add-in's own legacy container builder
	/// <summary>
	/// The add-in's services built as its start builds them: AddMelvimexServices with a small add-in module on the in-memory
	/// Outlook, the legacy locator filled by ContainerBuilder.Build from the snapshot provider.
	/// </summary>
	internal static class AddinServices
	{
		private sealed class TestAddinModule : IAddinModule
		{
			public TestAddinModule(OutlookApp app) => OutlookApp = app;
			public string HostVersion => "16.0";
			public string HostName => "Outlook";
			public string HostBitnessString => "x64";
			public Microsoft.Office.Interop.Outlook._Application OutlookApp { get; }
			public IOutlookController OutlookController => null;
			public IContainer GetContainer() => null;
			public void ToggleMelvimexSignPane(bool? enable) { }
			public void UninstallControls() { }
			public void ShowReadingPane() { }
		}

		private sealed class Environment : IHostEnvironment
		{
			public string EnvironmentName { get; set; } = "Production";
			public string ApplicationName { get; set; } = "Melvimex.OfficePlugin";
			public string ContentRootPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
			public Microsoft.Extensions.FileProviders.IFileProvider ContentRootFileProvider { get; set; }
		}

		public static IServiceProvider Build(OutlookApp app, Action<SystemConfiguration> configure = null)
		{
			var module = new TestAddinModule(app);
			var services = new ServiceCollection();
			services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new System.Collections.Generic.Dictionary<string, string>
			{
				["SystemConfiguration:MelvimexWebApp"] = "https://localhost/",
			}).Build());
			services.AddSingleton<IHostEnvironment>(new Environment());
			services.AddMelvimexServices(module, serviceProvider =>
			{
				var pluginCaller = (IPluginCaller)Activator.CreateInstance(
					typeof(ContainerBuilder).Assembly.GetType("Melvimex.OfficePlugin.Addin.PluginCaller"),
					module, serviceProvider.GetRequiredService<IAccountModeResolver>());
				ContainerBuilder.Build(
					serviceProvider,
					pluginCaller,
					serviceProvider.GetRequiredService<ILoggerFactory>(),
					serviceProvider.GetRequiredService<IApiClientFactory>(),
					serviceProvider.GetRequiredService<IHostEnvironment>(),
					serviceProvider.GetRequiredService<IOptionsMonitor<SystemConfiguration>>(),
					serviceProvider.GetRequiredService<IPersistentData>(),
					serviceProvider.GetRequiredService<IAccountFragmentStore>(),
					serviceProvider.GetRequiredService<IAccountFragmentProvider>(),
					serviceProvider.GetRequiredService<IApplicationState>(),
					serviceProvider.GetRequiredService<IUserConfigurationManager>(),
					serviceProvider.GetRequiredService<IAccountUtilsFacade>(),
					serviceProvider.GetRequiredService<IHighlyConfidentialDomainsRules>(),
					serviceProvider.GetRequiredService<IMailBodyProvider>());
			});
			if (configure != null)
			{
				services.Configure(configure);
			}

			var provider = services.BuildServiceProvider().CreateScope().ServiceProvider;
			Melvimex.Common.MelvimexCore.SetServiveProvider(provider);
			return provider;
		}
	}

	/// <summary>
	/// The current-message commands (021) sent through MediatR as the add-in registers it (AddOfficePluginCoreServices).
	/// </summary>
	public class CurrentMessageCommandRegistrationTests
	{
		private readonly OutlookApp _app = new OutlookApp("Alice", "alice@example.com");

		[Fact]
		public async Task Clear_empties_the_current_message()
		{
			var provider = AddinServices.Build(_app);
			var state = provider.GetRequiredService<IApplicationState>();
			var mediator = provider.GetRequiredService<IMediator>();

			await mediator.Send(new ClearCurrentMessageCommand());

			Assert.Null(state.Value.CurrentMessage);
		}
	}
#pragma warning restore CS0618
}
