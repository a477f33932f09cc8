/*
 * Contract that returns the TLSA records found for the given tlsaUrl.
 */
using System.Collections.Generic;
using DnsClient.Protocol;

namespace Melvimex.Validation.Dane
{
    public interface IDaneCollector
    {
        IEnumerable<TLSARecord> GetTlsaRecords(string tlsaUrl);
    }
}
