/*
 * Turns the JSON fetched through the web client wrapper into a flat key/value dictionary. Every
 * early exit returns an empty dictionary rather than null, so the provider's Set loop just does
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Melvimex.Extensions.Configuration.Remote
{
    internal interface IRemoteConfigurationStore
    {
        IDictionary<string, string> ReadRemoteConfiguration(string configurationPath, string userAgent, IRemoteConfigurationWebClientWrapper client);
    }

    internal class RemoteConfigurationStore : IRemoteConfigurationStore
    {
        public IDictionary<string, string> ReadRemoteConfiguration(
            string configurationPath,
            string userAgent,
            IRemoteConfigurationWebClientWrapper client)
        {
            var configuration = new Dictionary<string, string>();
            // A blank path or user agent, or no client, means no request is made.
            if (string.IsNullOrWhiteSpace(configurationPath) || string.IsNullOrWhiteSpace(userAgent) || client == null)
            {
                return configuration;
            }

            var json = client.GetData(configurationPath, userAgent);
            if (json == null)
            {
                return configuration;
            }

            // Malformed JSON throws here, and the provider's catch logs it.
            var remoteConfiguration = JsonSerializer.Deserialize<RemoteConfigurationJson>(json);

            if (remoteConfiguration == null)
            {
                return configuration;
            }

            if (remoteConfiguration.Configs.Any())
            {
                // Only the first map is used: configs [{"A":"1"},{"B":"2"}] yields just A = "1".
                configuration = remoteConfiguration.Configs.FirstOrDefault();
            }

            return configuration;
        }
    }
}
