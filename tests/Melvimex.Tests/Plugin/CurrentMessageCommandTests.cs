/*
 * Builds the add-in's service container around an in-memory Outlook application, then sends the
 * current-message commands through MediatR and checks application state and the item-event
 * connections the commands make. AddinServices.Build registers the add-in's services, points the
 * shared MelvimexCore locator at the built container, initializes the task scheduler and then
 * creates the Outlook controller. That order is needed because each later step reads from the
 * locator. Each test instance builds its own container in its constructor. Dispose clears the
 * current message, restores the setup flag and calls Reset, so the locator stops pointing at that
 * container.
 */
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
		/// <summary>
		/// Module with fixed host details and no-op UI actions. GetContainer returns null, and
		/// OutlookController stays null until Build assigns it.
		/// </summary>
		private sealed class TestAddinModule : IAddinModule
		{
			public TestAddinModule(OutlookApp app) => OutlookApp = app;
			public string HostVersion => "16.0";
			public string HostName => "Outlook";
			public string HostBitnessString => "x64";
			public Microsoft.Office.Interop.Outlook._Application OutlookApp { get; }
			public IOutlookController OutlookController { get; set; }
			public IContainer GetContainer() => null;
			public void ToggleMelvimexSignPane(bool? enable) { }
			public void UninstallControls() { }
			public void ShowReadingPane() { }
		}

		/// <summary>
		/// Reports Production, with the content root at the application's base directory and no
		/// file provider.
		/// </summary>
		private sealed class Environment : IHostEnvironment
		{
			public string EnvironmentName { get; set; } = "Production";
			public string ApplicationName { get; set; } = "Melvimex.OfficePlugin";
			public string ContentRootPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
			public Microsoft.Extensions.FileProviders.IFileProvider ContentRootFileProvider { get; set; }
		}

		private sealed class LegacyFallback : IServiceProvider
		{
			private readonly IServiceProvider _services;
			public LegacyFallback(IServiceProvider services) => _services = services;
			/// <summary>
			/// The built container answers first, and only a null from it falls through to the
			/// locator's own type container.
			/// </summary>
			public object GetService(Type serviceType) => _services.GetService(serviceType) ?? Melvimex.Common.MelvimexCore.GetFromTypeContainer(serviceType);
		}

		/// <summary>The legacy locator back to its own entries, without the started task scheduler, as the other tests expect it.</summary>
		public static void Reset()
		{
			Melvimex.Common.MelvimexCore.SetServiveProvider(null);
			(Melvimex.Common.MelvimexCore.Get<ITaskScheduler>() as IDisposable)?.Dispose();
			// Removing the disposed scheduler means nothing later gets the disposed instance from
			// the locator.
			Melvimex.Common.MelvimexCore.Remove<ITaskScheduler>();
		}

		/// <summary>
		/// The add-in's registrations without its log sinks (the log file, configured once per process for log4net, and the
		/// remote log API): the logging tests own those.
		/// </summary>
		private sealed class WithoutLogSinks : System.Collections.ObjectModel.Collection<ServiceDescriptor>, IServiceCollection
		{
			/// <summary>
			/// Each Add on this collection goes through InsertItem, so any ILoggerProvider
			/// registration is dropped silently and all others keep their order.
			/// </summary>
			protected override void InsertItem(int index, ServiceDescriptor item)
			{
				if (item.ServiceType != typeof(ILoggerProvider))
				{
					base.InsertItem(index, item);
				}
			}
		}

		public static IServiceProvider Build(OutlookApp app, Action<IServiceCollection> configure = null)
		{
			var module = new TestAddinModule(app);
			var services = new WithoutLogSinks();
			// The only configuration values supplied to the add-in's options.
			services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new System.Collections.Generic.Dictionary<string, string>
			{
				["SystemConfiguration:MelvimexWebApp"] = "https://localhost/",
				["SystemConfiguration:SecondsToWaitToValidateBodyChanges"] = "5",
			}).Build());
			services.AddSingleton<IHostEnvironment>(new Environment());
			// The callback creates PluginCaller by reflection from the module and the account mode
			// resolver. It then fills the legacy locator through ContainerBuilder.Build with
			// services from the same provider.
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
			// The test's registrations come last, and a single resolve returns the last
			// registration of a type, so they replace the add-in's own.
			configure?.Invoke(services);

			// Scoped services resolve to one instance each within this one scope.
			var provider = services.BuildServiceProvider().CreateScope().ServiceProvider;
			// As the add-in's host facade does: what the container lacks comes from the legacy locator.
			Melvimex.Common.MelvimexCore.SetServiveProvider(new LegacyFallback(provider));

			// As the add-in's ApplicationConfiguration does: the task queues that file work runs on.
			Melvimex.Common.MelvimexCore.Get<ITaskScheduler>().Initialize();

			// As the add-in's InitializeControllers does (without the ribbon, which needs Office's UI).
			T Get<T>() where T : class => Melvimex.Common.MelvimexCore.Get<T>();
			// The controller is built from locator entries, so it needs the provider set and the
			// scheduler initialized above.
			module.OutlookController = new Melvimex.OfficePlugin.Controllers.OutlookController(
				module, Get<IAccountStore>(), Get<ISessionManager>(), Get<ICurrentMessageManager>(),
				Get<Melvimex.OfficePlugin.Mail.IMailItemResolver>(), Get<Melvimex.Office.Interop.IComObjectManager>(),
				Get<IUserPropertyStore>(), Get<IMailHeaderStore>(), Get<IAccountManager>(), Get<IMailStore>(),
				Get<IMailIconUtilities>(), Get<Melvimex.OfficePlugin.Mail.IOutlookModeResolver>(), Get<IApplicationState>(),
				Get<IMailBodyProvider>(), Get<Melvimex.IPathProvider>(), Get<IUserConfigurationManager>(), Get<Melvimex.OfficePlugin.Legacy.IRetryManager>(),
				Get<Melvimex.OfficePlugin.Legacy.IGeneralUtilsFacade>(), Get<Melvimex.Messages.IMelvimexDraftMessageEventPublisher>());
			return provider;
		}
	}

	/// <summary>
	/// The current-message commands (021) sent through MediatR as the add-in registers it (AddOfficePluginCoreServices);
	/// item events are recorded where the add-in would connect them to Outlook.
	/// </summary>
	public class CurrentMessageCommandRegistrationTests : IDisposable
	{
		/// <summary>
		/// Records every item passed to ConnectTo, null included, and reports success each time.
		/// RemoveConnection does nothing, so the tests expect a detach to show up as a recorded
		/// null.
		/// </summary>
		private sealed class RecordingConnections : Melvimex.OfficePlugin.Events.IOutlookItemEventsConnections
		{
			public System.Collections.Generic.List<object> Connected { get; } = new System.Collections.Generic.List<object>();
			public bool ConnectTo(object olItem, bool eventClassReleasesComObject)
			{
				Connected.Add(olItem);
				return true;
			}

			public void RemoveConnection() { }
		}

		private readonly OutlookApp _app = new OutlookApp("Alice", "alice@example.com");
		private readonly RecordingConnections _connections = new RecordingConnections();
		private readonly IServiceProvider _provider;
		private readonly IApplicationState _state;
		private readonly IMediator _mediator;

		/// <summary>
		/// Saves the setup-complete flag for Dispose, then starts each test with no current message
		/// and setup complete.
		/// </summary>
		public CurrentMessageCommandRegistrationTests()
		{
			_provider = AddinServices.Build(_app, services => services.AddSingleton<Melvimex.OfficePlugin.Events.IOutlookItemEventsConnections>(_connections));
			_state = _provider.GetRequiredService<IApplicationState>();
			_setupComplete = _state.Value.IsAccountsSetupComplete;
			_state.Value.CurrentMessage = null;
			_state.Value.IsAccountsSetupComplete = true;
			_mediator = _provider.GetRequiredService<IMediator>();
		}

		private readonly bool _setupComplete;

		/// <summary>
		/// xUnit makes a new instance per test and disposes it afterwards, so each container is
		/// unhooked from the shared locator before the next test builds one.
		/// </summary>
		public void Dispose()
		{
			_state.Value.CurrentMessage = null;
			_state.Value.IsAccountsSetupComplete = _setupComplete;
			AddinServices.Reset();
		}

		// SetCurrentMessageCommand is internal to the add-in: it is built by name and sent as MediatR sends any request.
		private IMelvimexMessageBase SetCurrent(Microsoft.Office.Interop.Outlook.MailItem mail) =>
			(IMelvimexMessageBase)_mediator.Send(Activator.CreateInstance(
				typeof(ClearCurrentMessageCommand).Assembly.GetType("Melvimex.OfficePlugin.CurrentMessage.SetCurrentMessageCommand"), mail)).GetAwaiter().GetResult();

		/// <summary>
		/// Delivers a new mail with the given subject into the in-memory application and returns
		/// that mail.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.InMemory.Mail Received(string subject) => _app.Deliver(new Microsoft.Office.Interop.Outlook.InMemory.Mail(_app) { Subject = subject, Body = "hello" });

		// A received mail's message as the add-in holds it once current (the ribbon step of Set reaches WPF's
		// WeakEventManager, which doesn't run here, so the test makes it current itself).
		private IMelvimexMessageBase CurrentMelvimexMessage()
		{
			var message = (IMelvimexMessage)SetCurrent(Received("current"));
			message.IsMelvimexMessage = true;
			_state.Value.CurrentMessage = message;
			// Cleared after Set, so the Clear and Delete tests see only the connections their own
			// command makes.
			_connections.Connected.Clear();
			return message;
		}

		[Fact]
		public void Set_builds_the_mail_s_message_connects_its_item_events_and_returns_the_current_one_for_the_same_mail()
		{
			var mail = Received("first");

			// Set builds the message for the mail, keyed by its EntryID, and connects item events
			// to that mail once.
			var message = SetCurrent(mail);

			Assert.IsAssignableFrom<IMelvimexMessage>(message);
			Assert.Equal(mail.EntryID, message.MelvimexMessageId.MailEntryId);
			Assert.Equal(new object[] { mail }, _connections.Connected);

			// Once the message is current, a second Set for the same mail must return the same
			// instance and connect nothing more, so the list keeps one entry.
			_state.Value.CurrentMessage = message;
			Assert.Same(message, SetCurrent(mail));
			Assert.Single(_connections.Connected);
		}

		[Fact]
		public void Set_does_nothing_before_account_setup_is_complete_or_without_a_mail()
		{
			// With setup incomplete, Set gives null for a real mail. With setup complete, it gives
			// null for a null mail. Neither case connects events.
			_state.Value.IsAccountsSetupComplete = false;
			Assert.Null(SetCurrent(Received("early")));

			_state.Value.IsAccountsSetupComplete = true;
			Assert.Null(SetCurrent(null));
			Assert.Empty(_connections.Connected);
		}

		[Fact]
		public async Task Clear_detaches_item_events_and_empties_the_current_message()
		{
			CurrentMelvimexMessage();

			await _mediator.Send(new ClearCurrentMessageCommand());

			// One recorded null means exactly one detach.
			Assert.Equal(new object[] { null }, _connections.Connected);
			Assert.Null(_state.Value.CurrentMessage);
		}

		[Fact]
		public async Task Delete_detaches_item_events_and_deletes_the_current_message()
		{
			CurrentMelvimexMessage();

			await _mediator.Send(new DeleteCurrentMessageCommand());

			// Delete must end like Clear: one detach and no current message.
			Assert.Equal(new object[] { null }, _connections.Connected);
			Assert.Null(_state.Value.CurrentMessage);
		}

		// A draft open in its window, with alice's account signed in, made current as Set would.
		private (Microsoft.Office.Interop.Outlook.InMemory.Mail Mail, Melvimex.Internal.Models.Interfaces.IMelvimexMessageOutlookEmail Message) CurrentDraft()
		{
			// A primary account for the sender address is added to the account store, so the draft
			// becomes current with a signed-in account behind it.
			var account = new Melvimex.Internal.Account.Model.PrimaryAccount(new Melvimex.Mail.EmailAddress("alice@example.com"), true, "account-1",
				new Melvimex.Http.Token("refresh", TimeSpan.FromDays(1)), new UserConfiguration());
			Melvimex.Common.MelvimexCore.Get<IAccountStore>().Add(account);
			var mail = new Microsoft.Office.Interop.Outlook.InMemory.Mail(_app) { Subject = "draft", Body = "text" };
			// The draft is saved and shown before its message is built, so it is an open draft in
			// its own window.
			mail.Save();
			mail.Display();
			var message = Melvimex.OfficePlugin.Controllers.OutlookUtils.MelvimexObjectUtils.GetDraftMessageFromMail(mail);
			message.SetEmailAddress(new Melvimex.Mail.EmailAddress("alice@example.com"));
			_state.Value.CurrentMessage = message;
			return (mail, message);
		}

		[Fact]
		public async Task Sync_brings_the_open_draft_s_subject_into_the_current_message()
		{
			var (mail, message) = CurrentDraft();
			mail.Subject = "new subject";

			// Sync copies the mail's changed subject into the message's conversation and leaves
			// nothing in SyncingMessages.
			await _mediator.Send(new SyncCurrentMessageWithMailItemCommand(mail));

			Assert.Equal("new subject", message.Conversation.Subject);
			Assert.Empty(_state.Value.SyncingMessages);
		}

		[Fact]
		public async Task Sync_leaves_the_message_while_sending_unless_forced_and_for_another_mail()
		{
			var (mail, message) = CurrentDraft();
			mail.Subject = "new subject";
			var other = new Microsoft.Office.Interop.Outlook.InMemory.Mail(_app) { Subject = "other" };
			other.Save();

			// Syncing a mail other than the current one's must leave the message unchanged.
			await _mediator.Send(new SyncCurrentMessageWithMailItemCommand(other));
			Assert.NotEqual("new subject", message.Conversation.Subject);

			_state.Value.IsBusySending = true;
			try
			{
				// While IsBusySending is set, a plain sync is skipped, and only forceUpdate
				// applies the new subject.
				await _mediator.Send(new SyncCurrentMessageWithMailItemCommand(mail));
				Assert.NotEqual("new subject", message.Conversation.Subject);

				await _mediator.Send(new SyncCurrentMessageWithMailItemCommand(mail, forceUpdate: true));
				Assert.Equal("new subject", message.Conversation.Subject);
			}
			finally
			{
				// Cleared in finally so the flag is reset even when an assertion throws.
				_state.Value.IsBusySending = false;
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public async Task Sync_blocks_secure_sending_for_highly_confidential_drafts_or_turns_it_on(bool blocks)
		{
			// Changes the object the options monitor currently returns, before the draft is made
			// current, so the sync reads the highly confidential domain and its blocking flag.
			var configuration = _provider.GetRequiredService<IOptionsMonitor<SystemConfiguration>>().CurrentValue;
			configuration.HighlyConfidentialDomains = "secret.example";
			configuration.HighlyConfidentialDomainsBlocksMelvimexSending = blocks;
			var (mail, message) = CurrentDraft();

			await _mediator.Send(new SyncCurrentMessageWithMailItemCommand(mail));

			// With blocking on, the toggle is blocked and secure sending is off. With blocking
			// off, the toggle is not blocked and secure sending is on.
			Assert.Equal(blocks, message.BlockTurnMelvimexToggleOn);
			Assert.Equal(!blocks, message.SendWithMelvimex);
		}
	}
#pragma warning restore CS0618
}
