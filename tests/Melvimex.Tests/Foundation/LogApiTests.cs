/*
 * Registers a recording client in place of the remote logging client, adds the remote provider
 * with a Warning minimum, and logs one entry below that level and one above it. Only the error
 * should reach the client, carrying its level, its message and the account passed in, stored as a
 * property under Account.
 */
using System;
using System.Collections.Generic;
using Melvimex.Accounts;
using Melvimex.Api;
using Melvimex.Extensions.Logging;
using Melvimex.Extensions.Logging.MelvimexApi;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Melvimex.Tests.Foundation
{
    /// <summary>
    /// Remote logging (part 006's MelvimexApi provider), registered as the add-in's AddLoggingServices does.
    /// </summary>
    public class LogApiTests
    {
        private class FakeLoggingClient : IMelvimexApiLoggingClient
        {
            /// <summary>
            /// Every event handed to Send, in the order received.
            /// </summary>
            public List<LoggingEvent> Sent { get; } = new List<LoggingEvent>();

            public void Send(LoggingEvent loggingEvent) => Sent.Add(loggingEvent);

            public void Dispose()
            {
            }
        }

        [Fact]
        public void EntriesAtOrAboveTheRemoteLevelReachTheClientWithLevelMessageAndAccount()
        {
            var client = new FakeLoggingClient();
            var services = new ServiceCollection();
            services.AddSingleton<IMelvimexApiLoggingClient>(client);
            // The provider takes its client from the container, so the singleton registered above
            // is the one it sends to.
            services.AddLogging(logging => logging.AddMelvimexApi(options => options.MinimumLogLevel = LogLevel.Warning));

            using (var provider = services.BuildServiceProvider())
            {
                var logger = provider.GetRequiredService<ILoggerFactory>().CreateLogger("Test");
                var account = new NonPIAccount("someone");

                // Information is below Warning, so this entry must not reach the client.
                logger.LogInformation("below the remote level");
                // The account is passed as the second argument and must arrive in the event's
                // properties as the same object.
                logger.LogError(new InvalidOperationException("boom"), account, "sending failed");

                var sent = Assert.Single(client.Sent);
                Assert.Equal(LogLevel.Error, sent.LogLevel);
                Assert.Equal("sending failed", sent.Message);
                Assert.Same(account, ((Dictionary<string, dynamic>)sent.Properties)["Account"]);
            }
        }
    }
}
