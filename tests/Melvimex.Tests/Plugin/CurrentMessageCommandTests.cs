using System.Collections.Generic;
using System.Threading.Tasks;
using MediatR;
using Melvimex.Configuration;
using Melvimex.OfficePlugin.CurrentMessage;
using Melvimex.OfficePlugin.Events;
using Microsoft.Extensions.DependencyInjection;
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
			services.Configure<SystemConfiguration>(c => c.ReconnectEventsOnFolderChanges = reconnectOnFolderChanges);
			return services.BuildServiceProvider().GetRequiredService<IMediator>();
		}

		[Fact]
		public async Task Reset_after_a_folder_change_reconnects_item_events_to_the_mail()
		{
			var connections = new RecordingConnections();
			var mediator = NewMediator(connections, reconnectOnFolderChanges: true);
			new ApplicationState().Value.IsSelectedFolderChanged = true;
			var mail = new InMemoryMail(new OutlookApp());

			await mediator.Send(new ResetCurrentMessageConnectionCommand(mail));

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
}
