/*
 * Finds a DNS server from the machine's active network interfaces and asks it for the TLSA records
 * at the given name, returning null if anything throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using DnsClient;
using DnsClient.Protocol;
using Melvimex.Common.Interfaces;

namespace Melvimex.Validation.Dane
{
    public class DaneCollector : IDaneCollector
    {
        /// <summary>
        /// Port 53, the standard DNS port, is applied to every discovered server address.
        /// </summary>
        private const int DEFAULT_DNS_REPORT = 53;

        public IEnumerable<TLSARecord> GetTlsaRecords(string tlsaUrl)
        {
            try
            {
                // First throws when no interface lists a DNS server, and the catch turns that into
                // null.
                var ipEndpoint = GetDnsServersFromNetwork().First();
                var lookupResult = DnsLookup.DoLookupAsync(ipEndpoint.Address, ipEndpoint.Port, tlsaUrl, QueryType.TLSA).GetAwaiter().GetResult();
                // AllRecords covers every section of the response, not only the answers.
                return lookupResult.AllRecords.TLSARecords();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static IPEndPoint[] GetDnsServersFromNetwork()
        {
            return NetworkInterface
                .GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .Select(n => n.GetIPProperties().DnsAddresses)
                .Select(dns => dns.Select(ip => new IPEndPoint(ip, DEFAULT_DNS_REPORT)))
                .SelectMany(ip => ip)
                .Distinct()
                .ToArray();
        }
    }
}
