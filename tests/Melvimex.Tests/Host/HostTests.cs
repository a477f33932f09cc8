using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using BackendStandIn;
using Xunit;

namespace Melvimex.Tests.Host
{
	/// <summary>
	/// The add-in's start: the Outlook host stand-in (stubs/OutlookHost) run as a process under Mono (and the test's
	/// Xvfb), loading the add-in module from the add-in assembly beside it, with the backend stand-in started first.
	/// </summary>
	public class HostTests : IDisposable
	{
		private readonly StandInServer _backend;
		private readonly string _userData = Path.Combine(Path.GetTempPath(), "melvimex-host-" + Guid.NewGuid().ToString("N"));

		public HostTests()
		{
			var port = Melvimex.Tests.Api.LocalBackend.FreePort();
			var options = new StandInOptions { Port = port };
			options.Users["alice@example.com"] = "secret";
			_backend = new StandInServer(options);
			_backend.Start();
			Directory.CreateDirectory(_userData);
		}

		public void Dispose()
		{
			_backend.Dispose();
			Directory.Delete(_userData, true);
		}

		[Fact]
		public void Outlook_runs_a_user_script_and_the_add_in_is_loaded_by_type_name()
		{
			var attachment = Path.Combine(_userData, "report.txt");
			File.WriteAllText(attachment, "figures");
			var (exitCode, output) = RunHost(
				"deliver bob@example.com | Hello | Hi Alice",
				"select Hello",
				"new",
				"to bob@example.com",
				"subject Report",
				"attach " + attachment,
				"send",
				"quit");

			Assert.Contains("outlook: NewMailEx ", output);
			Assert.Contains("outlook: SelectionChange in Inbox: 'Hello'", output);
			Assert.Contains("outlook: ItemSend 'Report'", output);
			Assert.Contains("sent: 'Report' from alice@example.com to bob@example.com, 1 attachment(s)", output);
			Assert.Contains(" now in Sent Items", output);
			Assert.Contains("settings: " + Path.Combine(_userData, "Melvimex", "OfficePlugin", "melvimex.config.xml") + " -> " + _backend.BaseUrl, output);
			Assert.Contains("outlook: closed", output);
			// What the add-in saves back into its settings keeps the backend the host pointed it at.
			Assert.Contains("<MelvimexApi>" + _backend.BaseUrl.TrimEnd('/') + "/api/</MelvimexApi>", File.ReadAllText(Path.Combine(_userData, "Melvimex", "OfficePlugin", "melvimex.config.xml")));

			AssertAddinStartedAndStopped(exitCode, output);
		}

		[Fact]
		public void The_login_dialogs_sign_in_signs_the_add_in_in_and_the_stored_account_signs_in_by_itself_at_the_next_start()
		{
			var (exitCode, output) = RunHost("signin wrong", "signin secret", "quit");

			Assert.Contains("signin: alice@example.com is refused: AuthenticationException WrongPassword", output);
			Assert.Contains("signin: alice@example.com LoggedIn (the login dialog's result: True)", output);
			var session = Assert.Single(_backend.Sessions);
			var accessToken = session.AccessToken;
			AssertAddinStartedAndStopped(exitCode, output);

			(exitCode, output) = RunHost("wait 3000", "quit");

			// The account the add-in kept signs in with its refresh token: the backend's session gets a new access token.
			Assert.Contains("Sign-in with token succeeded for account " + session.Account.Uuid, output);
			Assert.Contains("ConnectionStatus: LoggedIn => AccountId: " + session.Account.Uuid, output);
			Assert.Same(session, Assert.Single(_backend.Sessions));
			Assert.NotEqual(accessToken, session.AccessToken);
			AssertAddinStartedAndStopped(exitCode, output);
		}

		/// <summary>The add-in started (host built and started, controllers created, ribbon shown) and shutdown stopped it.</summary>
		private static void AssertAddinStartedAndStopped(int exitCode, string output)
		{
			Assert.Contains("outlook: AddinStartupComplete raised", output);
			Assert.Contains("addin: IsLoaded = True", output);
			Assert.Contains("addin: OutlookController = OutlookController", output);
			Assert.Contains("ribbon: melvimexRibbonTab visible=True", output);
			Assert.Contains("addin: host started = True", output);
			Assert.Contains("addin: host stopped = True", output);
			Assert.DoesNotContain("error: ", output);
			Assert.Equal(0, exitCode);
		}

		private (int, string) RunHost(params string[] commands)
		{
			// CodeBase, not Location: the test runner runs a shadow copy of this assembly.
			var exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(HostTests).Assembly.CodeBase).LocalPath), "OutlookHost.exe");
			var start = new ProcessStartInfo("mono", "\"" + exe + "\" --backend " + _backend.BaseUrl)
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			start.EnvironmentVariables["XDG_CONFIG_HOME"] = _userData;
			// Mono's own WindowsBase lacks the dispatcher's synchronization context: the host's stand-in comes first.
			start.EnvironmentVariables["MONO_PATH"] = Path.Combine(Path.GetDirectoryName(exe), "wpf-stand-in");
			using var process = Process.Start(start);
			process.StandardInput.Write(string.Join("\n", commands) + "\n");
			process.StandardInput.Close();
			var output = process.StandardOutput.ReadToEndAsync();
			var errors = process.StandardError.ReadToEndAsync();
			Assert.True(process.WaitForExit(120000), "the host did not exit");
			return (process.ExitCode, output.Result + (errors.Result.Length > 0 ? "\nstderr: " + errors.Result : string.Empty));
		}
	}

	/// <summary>
	/// Work run through the add-in's application host (IApplicationHost.TryRun): it passes the exception logging and
	/// threading middleware, runs on the UI thread's context when the request asks for it, and a failure is reported
	/// as not run.
	/// </summary>
	public class ApplicationHostRunTests
	{
		private sealed class Recorder
		{
			public int Runs { get; set; }
		}

		private sealed class RecordingContext : System.Threading.SynchronizationContext
		{
			public int Sends { get; private set; }

			public override void Send(System.Threading.SendOrPostCallback d, object state)
			{
				Sends++;
				d(state);
			}
		}

		private static Melvimex.Extensions.Hosting.IApplicationHost BuildHost(System.Threading.SynchronizationContext uiContext)
		{
			var previous = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(uiContext);
			try
			{
				return new Melvimex.Extensions.Hosting.ApplicationHostBuilder()
					.ConfigureServices((services, _) =>
					{
						Microsoft.Extensions.DependencyInjection.ServiceCollectionServiceExtensions.AddSingleton<Recorder>(services);
						Microsoft.Extensions.DependencyInjection.ServiceCollectionServiceExtensions.AddScoped<Melvimex.Extensions.Logging.ExceptionLoggingMiddleware>(services);
						Microsoft.Extensions.DependencyInjection.ServiceCollectionThreadingExtensions.AddThreadingServices(services);
					})
					.ConfigureMiddleware(app =>
					{
						Melvimex.Extensions.Hosting.ApplicationBuilderExtensions.UseMiddleware<Melvimex.Extensions.Logging.ExceptionLoggingMiddleware>(app);
						Melvimex.Extensions.Hosting.ApplicationBuilderExtensions.UseMiddleware<Melvimex.Windows.Threading.IThreadingMiddleware>(app);
					})
					.Build();
			}
			finally
			{
				System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		[Fact]
		public void TryRun_runs_the_service_on_the_UI_context_only_when_asked_and_reports_failures()
		{
			var uiContext = new RecordingContext();
			using var host = BuildHost(uiContext);
			var recorder = (Recorder)host.Services.GetService(typeof(Recorder));

			Assert.True(Melvimex.Extensions.Hosting.ApplicationHostRunExtensions.TryRun<Recorder>(host, r => r.Runs++));
			Assert.Equal(0, uiContext.Sends);

			Assert.True(Melvimex.Extensions.Hosting.ApplicationHostRunExtensions.TryRun<Recorder>(host, r => r.Runs++, o => o.RunOnUIThread = true));
			Assert.Equal(1, uiContext.Sends);
			Assert.Equal(2, recorder.Runs);

			Assert.False(Melvimex.Extensions.Hosting.ApplicationHostRunExtensions.TryRun<Recorder>(host, _ => throw new InvalidOperationException("broken")));
		}
	}
}
