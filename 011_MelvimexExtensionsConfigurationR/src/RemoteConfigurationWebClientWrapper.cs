/*
 * Downloads the remote configuration document as a UTF-8 string, sending the given user agent,
 * behind the interface the store takes as a parameter.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;

namespace Melvimex.Extensions.Configuration.Remote
{
    public interface IRemoteConfigurationWebClientWrapper
    {
        string GetData(string configurationPath, string userAgent);
    }

    [ExcludeFromCodeCoverage]
    internal class RemoteConfigurationWebClientWrapper : IRemoteConfigurationWebClientWrapper
    {
        public const SecurityProtocolType HIGHEST_SECURITY_PROTOCOL_TYPE = SecurityProtocolType.Tls13;
        public const SecurityProtocolType LOWEST_SECURITY_PROTOCOL_TYPE = SecurityProtocolType.Tls12;
        public const SecurityProtocolType PREFERRED_SECURITY_PROTOCOL_TYPE = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

        public string GetData(string configurationPath, string userAgent)
        {
            try
            {
                using (var webClient = new WebClient())
                {
                    // This setting is process-wide, so it applies to every ServicePointManager
                    // connection in the process, not only this request.
                    ServicePointManager.SecurityProtocol = PREFERRED_SECURITY_PROTOCOL_TYPE;

                    webClient.Headers.Add("User-Agent", userAgent);
                    var data = webClient.DownloadData(configurationPath);

                    return Encoding.UTF8.GetString(data);
                }
            }
            catch
            {
                // Any failure, including network errors and non-success HTTP status, becomes null,
                // which the store treats as no configuration.
                return null;
            }
        }
    }
}
