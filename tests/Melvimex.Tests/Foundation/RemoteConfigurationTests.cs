/*
 * Serves remote JSON from an HttpListener on a free localhost port. A background loop answers
 * every request with the current _body and _status and records the request's User-Agent.
 * BuildAndLoad writes an XML file, builds the application host with XML then remote configuration
 * plus the remote-configuration services, and starts it. It then waits for the configuration's
 * reload token or four seconds, because the remote load runs only after start. The tests check
 * merging over XML, that a failed download keeps the XML values, and that building alone sends no
 * request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Extensions.Configuration.Remote;
using Melvimex.Extensions.Configuration.Xml;
using Melvimex.Extensions.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace Melvimex.Tests.Foundation
{
    /// <summary>
    /// Remote JSON configuration (part 011), served by a listener on localhost, loaded by the application host (019).
    /// </summary>
    public class RemoteConfigurationTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _url;
        private readonly string _xmlPath = Path.Combine(Path.GetTempPath(), "melvimex-tests-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// Each test sets _body and _status before the host starts; Serve reads both again for
        /// every request, and a null body is sent as empty.
        /// </summary>
        private string _body;
        private int _status = 200;
        private IApplicationHost _host;
        /// <summary>
        /// Stays null until the first request arrives, which Building_does_not_fetch relies on.
        /// </summary>
        public string UserAgent { get; private set; }

        public RemoteConfigurationTests()
        {
            var port = Melvimex.Tests.Api.LocalBackend.FreePort();
            _url = $"http://localhost:{port}/officeplugin/config.json";
            // The prefix is the root of the port, so a request to any path on it is answered;
            // HttpListener prefixes must end in a slash.
            _listener.Prefixes.Add($"http://localhost:{port}/");
            _listener.Start();
            // The loop runs unawaited on the thread pool and ends when Dispose closes the
            // listener.
            Task.Run(Serve);
        }

        public void Dispose()
        {
            _listener.Close();
            if (_host != null)
            {
                _host.StopAsync().GetAwaiter().GetResult();
                _host.Dispose();
            }
            File.Delete(_xmlPath);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener makes this pending wait throw; the catch turns that
                    // into a quiet end of the loop.
                    context = await _listener.GetContextAsync();
                }
                catch
                {
                    return;
                }

                UserAgent = context.Request.UserAgent;
                var bytes = Encoding.UTF8.GetBytes(_body ?? string.Empty);
                context.Response.StatusCode = _status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Builds the application host with XML + remote configuration the way the add-in does and starts it: its
        /// hosted service loads the remote part. Waits until that load has run.
        /// </summary>
        private async Task<IConfiguration> BuildAndLoad()
        {
            File.WriteAllText(_xmlPath, "<SystemConfiguration><MelvimexApi>http://localhost:18080/xml/</MelvimexApi><SignApi>http://localhost:18080/xmlsign/</SignApi></SystemConfiguration>");
            var host = new ApplicationHostBuilder()
                .ConfigureConfiguration(builder => builder
                    .AddXmlConfiguration(options =>
                    {
                        options.XmlConfigurationPath = _xmlPath;
                        options.CreateIfNotExists = false;
                    })
                    .AddRemoteConfiguration(options =>
                    {
                        options.AddinHostName = "Outlook";
                        options.AddinHostVersion = "16.0.4266.1001";
                        options.OSVersion = "10.0.19045.0";
                        options.AddinHostBitness = "x64";
                        options.AssemblySemanticVersion = "1.2.3";
                        options.RemoteConfigurationPath = _url;
                    }))
                .ConfigureServices((services, _) => services.AddRemoteConfiguration())
                .Build();
            // Kept in a field so Dispose stops and disposes the host even when an assertion fails.
            _host = host;

            var configuration = host.Services.GetRequiredService<IConfiguration>();
            // Running continuations asynchronously keeps the reload callback from resuming the
            // test inline on the thread that raised the reload.
            var reloaded = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Registered before Start, so a reload raised during start-up cannot be missed.
            configuration.GetReloadToken().RegisterChangeCallback(_ => reloaded.TrySetResult(true), null);

            host.Start();

            // A timeout is not an error: if no reload comes, the method still returns after four
            // seconds and the test asserts on what is loaded.
            await Task.WhenAny(reloaded.Task, Task.Delay(TimeSpan.FromSeconds(4)));
            return configuration;
        }

        [Fact]
        public async Task Remote_json_is_merged_over_the_xml_file()
        {
            // Two configuration sets, and the first one also carries an InstanceId that must not
            // come through.
            _body = "{\"configs\":[{\"MelvimexApi\":\"http://localhost:18080/remote/\",\"EnableMelvimexSign\":\"true\",\"InstanceId\":\"from-remote\"},{\"SignApi\":\"http://localhost:18080/second/\"}]}";

            var configuration = await BuildAndLoad();

            Assert.Equal("http://localhost:18080/remote/", configuration["SystemConfiguration:MelvimexApi"]);
            // The remote value stays exactly as the JSON string gave it.
            Assert.Equal("true", configuration["SystemConfiguration:EnableMelvimexSign"]);
            // Only the first set applies, and what it lacks keeps the XML value.
            Assert.Equal("http://localhost:18080/xmlsign/", configuration["SystemConfiguration:SignApi"]);
            // InstanceId is marked IgnoreInRemote.
            Assert.Null(configuration["SystemConfiguration:InstanceId"]);
            // The download request must have sent a non-empty User-Agent header.
            Assert.False(string.IsNullOrEmpty(UserAgent));
        }

        [Fact]
        public async Task A_failed_download_leaves_the_configuration_as_it_was()
        {
            // A 500 response carrying a valid body: the body must be ignored.
            _status = 500;
            _body = "{\"configs\":[{\"MelvimexApi\":\"http://localhost:18080/remote/\"}]}";

            var configuration = await BuildAndLoad();

            Assert.Equal("http://localhost:18080/xml/", configuration["SystemConfiguration:MelvimexApi"]);
        }

        [Fact]
        public void Building_does_not_fetch()
        {
            _body = "{\"configs\":[{\"MelvimexApi\":\"http://localhost:18080/remote/\"}]}";

            // A plain ConfigurationBuilder has no host and so no hosted service, and nothing
            // triggers the download.
            var configuration = new ConfigurationBuilder()
                .AddRemoteConfiguration(options => options.RemoteConfigurationPath = _url)
                .Build();

            Assert.Null(configuration["SystemConfiguration:MelvimexApi"]);
            // A null UserAgent shows the listener received no request at all.
            Assert.Null(UserAgent);
        }
    }
}
