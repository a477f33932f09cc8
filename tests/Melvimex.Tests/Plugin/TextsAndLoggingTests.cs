/*
 * Tests three things the add-in's service build wires up over an in-memory Outlook: ribbon
 * captions taken from its texts, the legacy logger passing text through unchanged, and the About
 * view model's versions. Each test instance starts its own StandInServer on a free port and points
 * MelvimexApi and SignApi at it while the provider is built. Dispose resets the services before
 * stopping that server.
 */
using System;
using System.Collections.Generic;
using BackendStandIn;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.OfficePlugin.ViewModels.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook.InMemory;
using Xunit;

namespace Melvimex.Tests.Plugin
{
	/// <summary>
	/// The add-in's texts, its legacy logger and its About dialog's view model, on the add-in's services as its start
	/// builds them (see AddinServices), with the backend stand-in as the configured backend.
	/// </summary>
	public class TextsAndLoggingTests : IDisposable
	{
		/// <summary>Keeps the text of each entry the add-in's logger factory writes.</summary>
		private sealed class Texts : ILoggerProvider, ILogger
		{
			public List<string> Written { get; } = new List<string>();
			public ILogger CreateLogger(string categoryName) => this;
			public IDisposable BeginScope<TState>(TState state) => null;
			public bool IsEnabled(LogLevel logLevel) => true;
			public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
			{
				// The formatter yields the final message text, so the test compares exactly what
				// was logged; the lock guards the list against writes from other threads, and the
				// test reads it under the same lock.
				lock (Written) Written.Add(formatter(state, exception));
			}
			public void Dispose() { }
		}

		private readonly StandInServer _server;
		private readonly IServiceProvider _provider;

		public TextsAndLoggingTests()
		{
			_server = new StandInServer(new StandInOptions { Port = Melvimex.Tests.Api.LocalBackend.FreePort() });
			_server.Start();
			_provider = AddinServices.Build(new OutlookApp("Alice", "alice@example.com"),
				services => services.Configure<SystemConfiguration>(c => { c.MelvimexApi = _server.BaseUrl + "api/"; c.SignApi = _server.BaseUrl + "sign/"; }));
		}

		public void Dispose()
		{
			AddinServices.Reset();
			_server.Dispose();
		}

		[Fact]
		public void Ribbon_controls_get_their_captions_from_the_add_in_s_texts()
		{
			var button = new AddinExpress.MSO.ADXRibbonButton(null) { Id = "melvimexButtonAbout" };

			// SetDefaultTexts looks up the caption by the control's Id; the null ribbon owner is
			// enough for this lookup.
			new Melvimex.OfficePlugin.Controllers.AddinControllerBase(_provider.GetRequiredService<Melvimex.OfficePlugin.Addin.IAddinModule>()).SetDefaultTexts(button);

			Assert.Equal("Button about", button.Caption);
		}

		[Fact]
		public void A_logged_text_with_braces_reaches_the_log_as_written()
		{
			var texts = new Texts();
			_provider.GetRequiredService<ILoggerFactory>().AddProvider(texts);
			// If this text were used as a message template, the braced parts would be read as
			// placeholders; the test expects it verbatim.
			const string text = "Draft validation result: OK. Content received: {\"validDraft\":true,\"violations\":[{}]}";

			Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogMessage(text, ELogLevel.Info);

			lock (texts.Written) Assert.Contains(text, texts.Written);
		}

		[Fact]
		public void The_about_dialog_s_view_model_resolves_with_the_plug_in_s_and_the_backend_s_versions()
		{
			var about = _provider.GetRequiredService<AboutDialogViewModel>();

			Assert.Equal(Melvimex.Common.Resources.MelvimexApiVersion, about.PluginApiVersion);
			// ToString(3) keeps three parts of the server assembly's version, for example
			// major.minor.build.
			Assert.Equal(typeof(StandInServer).Assembly.GetName().Version.ToString(3), about.BackendVersion);
			Assert.Equal("1", about.BackendApiVersion);
		}
	}
}
