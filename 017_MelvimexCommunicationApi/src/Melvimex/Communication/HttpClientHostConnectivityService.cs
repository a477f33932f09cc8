using System;
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication
{
    /// <summary>
    /// Lets long-lived HttpClients follow a move of their host to a fallback address. On .NET Framework a pooled
    /// connection is kept for as long as it is used, so a DNS change to the fallback host would never be seen;
    /// a lease timeout makes the connections to each base address close and resolve the host again.
    /// </summary>
    public static class HttpClientHostConnectivityService
    {
        private static readonly TimeSpan ConnectionLease = TimeSpan.FromMinutes(1);

        public static void EnsureHostConnectivity(params HttpClient[] clients)
        {
            foreach (var client in clients)
            {
                if (client?.BaseAddress == null)
                    continue;
                ServicePointManager.FindServicePoint(client.BaseAddress).ConnectionLeaseTimeout = (int)ConnectionLease.TotalMilliseconds;
            }
        }
    }
}
