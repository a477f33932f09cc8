/*
 * Drives several add-in parts in isolation: commands sent through MediatR to their handlers, the
 * account setup handler called directly, the highly confidential domains rules, the mail
 * resolver's context type, and two service registrations. Each test class builds only the services
 * its subject needs, using small fakes that record calls or return fixed data. The current-message
 * and account tests set flags through ApplicationState objects they create themselves, not through
 * the handler's own instance. So these tests expect the state's Value to be shared across
 * instances.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using Melvimex.Accounts;
using Melvimex.Configuration;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Legacy;
using Melvimex.OfficePlugin.Accounts;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.CurrentMessage;
using Melvimex.OfficePlugin.Events;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using InMemoryMail = Microsoft.Office.Interop.Outlook.InMemory.Mail;
using OutlookApp = Microsoft.Office.Interop.Outlook.InMemory.OutlookApp;
using Xunit;

namespace Melvimex.Tests.Plugin
{
	/// <summary>
	/// The add-in's current-message commands, sent through MediatR to their handlers, against an
	/// in-memory Outlook mail. (The add-in scans its whole assembly for handlers; under Mono that scan
	/// stops at the WPF types, so the handler is registered by hand here.)
	/// </summary>
	public class CurrentMessageCommandTests
	{
		/// <summary>
		/// Records connect and remove calls in order and keeps the last connected item, so a test
		/// can see whether the handler reconnected.
		/// </summary>
		private sealed class RecordingConnections : IOutlookItemEventsConnections
		{
			public List<string> Calls { get; } = new List<string>();
			public object ConnectedItem { get; private set; }

			public bool ConnectTo(object olItem, bool eventClassReleasesComObject)
			{
				Calls.Add("connect");
				ConnectedItem = olItem;
				return true;
			}

			public void RemoveConnection()
			{
				Calls.Add("remove");
				ConnectedItem = null;
			}
		}

		private static IMediator NewMediator(RecordingConnections connections, bool reconnectOnFolderChanges)
		{
			var services = new ServiceCollection();
			services.AddMediatR(configuration => configuration.RegisterServicesFromAssembly(typeof(CurrentMessageCommandTests).Assembly));
			services.AddTransient<IRequestHandler<ResetCurrentMessageConnectionCommand>, ResetCurrentMessageConnectionCommand.Handler>();
			services.AddSingleton<IApplicationState, ApplicationState>();
			services.AddSingleton<IOutlookItemEventsConnections>(connections);
			// Sets only the reconnect flag; the handler reads it through the options system.
			services.Configure<SystemConfiguration>(c => c.ReconnectEventsOnFolderChanges = reconnectOnFolderChanges);
			return services.BuildServiceProvider().GetRequiredService<IMediator>();
		}

		[Fact]
		public async Task Reset_after_a_folder_change_reconnects_item_events_to_the_mail()
		{
			var connections = new RecordingConnections();
			var mediator = NewMediator(connections, reconnectOnFolderChanges: true);
			// Sets the flag through a separate ApplicationState. The registered singleton has to
			// see it too, which this test depends on.
			new ApplicationState().Value.IsSelectedFolderChanged = true;
			var mail = new InMemoryMail(new OutlookApp());

			await mediator.Send(new ResetCurrentMessageConnectionCommand(mail));

			// Reconnecting first removes the old connection and then connects to the mail from the
			// command.
			Assert.Equal(new[] { "remove", "connect" }, connections.Calls);
			Assert.Same(mail, connections.ConnectedItem);
		}

		[Theory]
		[InlineData(false, true)]
		[InlineData(true, false)]
		public async Task Reset_keeps_the_connection_unless_the_folder_changed_and_reconnecting_is_on(bool folderChanged, bool reconnectOnFolderChanges)
		{
			var connections = new RecordingConnections();
			var mediator = NewMediator(connections, reconnectOnFolderChanges);
			new ApplicationState().Value.IsSelectedFolderChanged = folderChanged;

			await mediator.Send(new ResetCurrentMessageConnectionCommand(new InMemoryMail(new OutlookApp())));

			Assert.Empty(connections.Calls);
		}
	}

#pragma warning disable CS0618 // the add-in's own legacy facades
	/// <summary>
	/// Start-up account setup: SetupAccountsCommand turns the saved user configurations into account
	/// fragments and starts the account setup once.
	/// </summary>
	public class AccountSetupCommandTests
	{
		/// <summary>
		/// Keeps the saved configurations in memory; Update does nothing.
		/// </summary>
		private sealed class SavedConfigurations : IUserConfigurationManager
		{
			public List<UserConfiguration> Saved { get; } = new List<UserConfiguration>();
			public IEnumerable<UserConfiguration> Load() => Saved;
			public void Remove(UserConfiguration userConfiguration) => Saved.Remove(userConfiguration);
			public void Update(UserConfiguration userConfiguration, IAccount account) { }
		}

		private sealed class Mailboxes : IAccountUtilsFacade
		{
			public List<string> GetMailboxAddresses() => new List<string> { "user@localhost" };
		}

		private sealed class FragmentsFromConfig : IAccountFragmentProvider
		{
			/// <summary>
			/// A fragment keeps the configuration's address and is marked as original.
			/// </summary>
			public AccountFragment FromConfig(UserConfiguration userConfig) => new AccountFragment(userConfig.EmailAddress, true, userConfig);
			public AccountFragment FromEmail(string email, bool isOriginal) => new AccountFragment(email, isOriginal, new UserConfiguration());
		}

		private sealed class RecordingSetup : ICompletionAwareAccountSetupServiceFacade
		{
			public int Runs { get; private set; }
			public void SetupAccounts() => Runs++;
		}

		[Fact]
		public void Setup_stores_a_fragment_per_saved_account_with_an_address_and_runs_once()
		{
			var state = new ApplicationState();
			// Clears the completion flag and any fragments, so the handler starts from a state
			// where setup has not run.
			state.Value.IsAccountsSetupComplete = false;
			state.Value.AccountFragments.Clear();
			var configurations = new SavedConfigurations();
			configurations.Saved.Add(new UserConfiguration { EmailAddress = "first@localhost" });
			// An address that is only whitespace is skipped, so two fragments result from three
			// configurations.
			configurations.Saved.Add(new UserConfiguration { EmailAddress = " " });
			configurations.Saved.Add(new UserConfiguration { EmailAddress = "second@localhost" });
			var setup = new RecordingSetup();
			IRequestHandler<SetupAccountsCommand> handler = new SetupAccountsCommand.Handler(
				new AccountFragmentStore(state), new FragmentsFromConfig(), configurations, state, new Mailboxes(), setup,
				NullLogger<SetupAccountsCommand>.Instance);

			handler.Handle(new SetupAccountsCommand(), default).GetAwaiter().GetResult();
			// Once setup is marked complete, a second command neither runs the setup again nor
			// adds fragments.
			state.Value.IsAccountsSetupComplete = true;
			handler.Handle(new SetupAccountsCommand(), default).GetAwaiter().GetResult();

			Assert.Equal(new[] { "first@localhost", "second@localhost" }, state.Value.AccountFragments.Select(f => f.EmailAddress.Canonical));
			Assert.Equal(1, setup.Runs);
		}
	}

	/// <summary>
	/// The highly confidential domains rules on a draft: blocked when the configuration blocks such
	/// recipients, otherwise switched to Melvimex sending; monitoring only off when blocked.
	/// </summary>
	public class HighlyConfidentialDomainsRulesTests
	{
		/// <summary>
		/// AllRecipientsAreConfidential follows the flag, while AnyDomainIsConfidential is always
		/// false.
		/// </summary>
		private sealed class Recipients : Melvimex.Recipients.IMelvimexRecipients
		{
			public bool ConsiderAsHighlyConfidential { get; set; }
			public bool AnyDomainIsConfidential => false;
			public bool AllRecipientsAreConfidential => ConsiderAsHighlyConfidential;
			public IReadOnlyList<Melvimex.Recipients.IMelvimexRecipient> GetRecipients() => new List<Melvimex.Recipients.IMelvimexRecipient>();
			public void ApplyPreferences(Melvimex.Preferences.MelvimexRecipientsModulePreferences preferences) { }
			public void FillPreferences(Melvimex.Preferences.MelvimexRecipientsModulePreferences preferences) { }
		}

		private sealed class Draft : Melvimex.Messages.MelvimexDraftMessage, Melvimex.Messages.IMelvimexDraftMessage
		{
			private readonly Recipients _recipients;
			public Draft(bool confidential) : base(new Melvimex.Messages.MelvimexMessageId())
			{
				_recipients = new Recipients { ConsiderAsHighlyConfidential = confidential };
			}
			/// <summary>
			/// An explicit interface implementation, so calls made through IMelvimexDraftMessage
			/// get the fake recipients.
			/// </summary>
			Melvimex.Recipients.IMelvimexRecipients Melvimex.Messages.IMelvimexDraftMessage.GetRecipients() => _recipients;
		}

		private sealed class Options : Microsoft.Extensions.Options.IOptionsMonitor<SystemConfiguration>
		{
			public SystemConfiguration CurrentValue { get; set; }
			public SystemConfiguration Get(string name) => CurrentValue;
			public System.IDisposable OnChange(System.Action<SystemConfiguration, string> listener) => null;
		}

		/// <summary>
		/// Every rule set has the same single confidential domain; only the blocking flag varies.
		/// </summary>
		private static Melvimex.Rules.HighlyConfidentialDomainsRules Rules(bool blocks) =>
			new Melvimex.Rules.HighlyConfidentialDomainsRules(new Options
			{
				CurrentValue = new SystemConfiguration { HighlyConfidentialDomains = "secret.example", HighlyConfidentialDomainsBlocksMelvimexSending = blocks }
			});

		/// <summary>
		/// The columns are: recipients confidential, configuration blocks, expected block, expected
		/// auto-enable, expected monitoring. Only confidential drafts change the outcome. With
		/// blocking on they are blocked and not monitored; with blocking off, sending through
		/// Melvimex is switched on.
		/// </summary>
		[Theory]
		[InlineData(false, false, false, false, true)]
		[InlineData(false, true, false, false, true)]
		[InlineData(true, false, false, true, true)]
		[InlineData(true, true, true, false, false)]
		public void Rules_FollowConfidentialRecipientsAndBlockingSetting(bool confidential, bool blocks, bool block, bool autoEnable, bool monitor)
		{
			var rules = Rules(blocks);
			var draft = new Draft(confidential);

			Assert.Equal(block, rules.ShouldBlockMelvimexSending(draft));
			Assert.Equal(autoEnable, rules.ShouldAutoEnableSendingViaMelvimex(draft));
			Assert.Equal(monitor, rules.ShouldEnableMonitoring(draft));
		}
	}

	/// <summary>
	/// The mail resolver tells whether the active Outlook window is an inspector or an explorer
	/// (stored per mail and read back as ContextType.Inspector by the mail item extensions).
	/// </summary>
	public class MailItemResolverContextTests
	{
		[Fact]
		public void Context_is_inspector_while_a_mail_is_open_and_explorer_otherwise()
		{
			var app = new OutlookApp();
			var services = new ServiceCollection();
			services.AddLogging();
			services.AddSingleton<IApplicationState, ApplicationState>();
			Melvimex.Extensions.Caching.ServiceCollectionExtensions.AddCachingServices(services);
			services.AddScoped<Melvimex.Mail.IEmailAddressValidator, Melvimex.OfficePlugin.Legacy.EmailAddressValidator>();
			Melvimex.Office.Interop.ServiceCollectionExtensions.AddMelvimexOfficeInteropServices(services, app);
			// (AddOfficePluginCoreServices scans the assembly for MediatR handlers, which stops at WPF under Mono.)
			services.AddScoped<Melvimex.OfficePlugin.Mail.IOutboxFolderHelper, Melvimex.OfficePlugin.Mail.OutboxFolderHelper>();
			services.AddScoped<Melvimex.OfficePlugin.Mail.IMailItemResolver, Melvimex.OfficePlugin.Mail.MailItemResolver>();
			var resolver = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<Melvimex.OfficePlugin.Mail.IMailItemResolver>();

			// With no inspector open, the context is the explorer.
			Assert.Equal(Melvimex.Mail.ContextType.Explorer, resolver.GetContextType());

			// Display returns the inspector; closing it with discard brings the context back to
			// the explorer.
			var inspector = new InMemoryMail(app).Display();
			Assert.Equal(Melvimex.Mail.ContextType.Inspector, resolver.GetContextType());

			inspector.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
			Assert.Equal(Melvimex.Mail.ContextType.Explorer, resolver.GetContextType());
		}
	}

	/// <summary>
	/// The add-in's registrations: system configuration read from the "SystemConfiguration" section the
	/// configuration providers fill, and phone numbers normalized for recipient verification.
	/// </summary>
	public class PluginRegistrationTests
	{
		[Fact]
		public void System_configuration_is_bound_from_the_providers_section()
		{
			// The keys use the section:property form, so binding reads them from the
			// SystemConfiguration section. The boolean arrives as the text true.
			var configuration = Microsoft.Extensions.Configuration.MemoryConfigurationBuilderExtensions.AddInMemoryCollection(
				new Microsoft.Extensions.Configuration.ConfigurationBuilder(), new Dictionary<string, string>
				{
					["SystemConfiguration:HighlyConfidentialDomains"] = "secret.example",
					["SystemConfiguration:HighlyConfidentialDomainsBlocksMelvimexSending"] = "true",
				}).Build();
			var services = new ServiceCollection();
			services.AddSingleton<Microsoft.Extensions.Configuration.IConfiguration>(configuration);
			Melvimex.Configuration.ServiceCollectionSystemConfigurationExtensions.AddSystemConfiguration(services);

			var value = services.BuildServiceProvider().GetRequiredService<Microsoft.Extensions.Options.IOptionsMonitor<SystemConfiguration>>().CurrentValue;

			Assert.Equal("secret.example", value.HighlyConfidentialDomains);
			Assert.True(value.HighlyConfidentialDomainsBlocksMelvimexSending);
		}

		/// <summary>
		/// The first number normalizes even with mobile required. The second gives null when mobile
		/// is required and normalizes when it is not. Text that is not a number gives null.
		/// </summary>
		[Theory]
		[InlineData("+31 6 12345678", true, "+31612345678")]
		[InlineData("+31 20 123 4567", true, null)]
		[InlineData("+31 20 123 4567", false, "+31201234567")]
		[InlineData("not a number", false, null)]
		public void Phone_numbers_are_normalized_to_E164_and_mobile_only_when_required(string raw, bool mobileRequired, string expected)
		{
			var services = new ServiceCollection();
			// Registers the phone validation services built on libphonenumber, then resolves the
			// provider from them.
			Melvimex.Extensions.Validation.Libphonenumber.ServiceCollectionPhoneValidationExtensions.AddPhoneValidationServices(services);
			var provider = services.BuildServiceProvider().GetRequiredService<Melvimex.Validation.IPhoneNumberValidationProvider>();

			Assert.Equal(expected, provider.GetNormalizedPhoneNumber(raw, mobileRequired));
		}
	}
#pragma warning restore CS0618
}
