using Melvimex.Caching;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Caches header values per message, keyed by message id and lowercased header name. A blank
    /// name or null id is ignored on every operation.
    /// </summary>
    internal class MailHeaderValueCacheProvider : IMailHeaderValueCacheProvider
    {
        private readonly ICacheProvider _cache;

        public MailHeaderValueCacheProvider(ICacheProvider cache)
        {
            _cache = cache;
        }

        public void Set(MelvimexMessageId melvimexMessageId, string headerName, string headerValue)
        {
            if (string.IsNullOrWhiteSpace(headerName) || melvimexMessageId == null)
            {
                return;
            }

            _cache.Set(GetCacheKey(melvimexMessageId, headerName), headerValue);
        }

        public string? Get(MelvimexMessageId melvimexMessageId, string headerName)
        {
            if (string.IsNullOrWhiteSpace(headerName) || melvimexMessageId == null)
            {
                return null;
            }

            return _cache.Get<string>(GetCacheKey(melvimexMessageId, headerName));
        }

        public void Remove(MelvimexMessageId melvimexMessageId, string headerName)
        {
            if (string.IsNullOrWhiteSpace(headerName) || melvimexMessageId == null)
            {
                return;
            }

            _cache.Remove<string>(GetCacheKey(melvimexMessageId, headerName));
        }

        private string GetCacheKey(MelvimexMessageId melvimexMessageId, string headerName)
        {
            // Header names are case-insensitive, so "X-Foo" and "x-foo" share one entry.
            return $"{melvimexMessageId}_mailHeader_{headerName.ToLowerInvariant()}";
        }
    }
}
