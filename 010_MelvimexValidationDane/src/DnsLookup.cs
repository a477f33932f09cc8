/*
 * Sends one DNS query to a single given server with a fresh, uncached client and returns the raw
 * response.
 */
using DnsClient;
using System.Net;
using System.Threading.Tasks;

namespace Melvimex.Validation.Dane
{
    internal static class DnsLookup
    {
        public static async Task<IDnsQueryResponse> DoLookupAsync(IPAddress ipAddress, int port, string domainName, QueryType queryType)
        {
            var server = new IPEndPoint(ipAddress, port);
            // Only the given server is used. DNSSEC records are requested, UDP falls back to TCP
            // for truncated answers, and DNS errors come back in the response instead of being
            // thrown.
            var options = new LookupClientOptions(server)
            {
                AutoResolveNameServers = false,
                ContinueOnDnsError = true,
                ContinueOnEmptyResponse = true,
                EnableAuditTrail = true,
                ExtendedDnsBufferSize = 4096,
                Recursion = true,
                RequestDnsSecRecords = true,
                Retries = 5,
                ThrowDnsErrors = false,
                UseCache = false,
                UseRandomNameServer = true,
                UseTcpFallback = true,
                UseTcpOnly = false
            };

            var dnsClient = new LookupClient(options);
            var result = await dnsClient.QueryAsync(domainName, queryType).ConfigureAwait(false);
            return result;
        }
    }
}
