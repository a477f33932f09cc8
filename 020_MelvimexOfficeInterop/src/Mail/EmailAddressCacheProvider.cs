/*
 * Keeps email addresses in a shared cache under the given key prefixed with the class name, so Get
 * and Set build identical keys. A blank key reads as null, and a blank key or address is never
 * stored.
 */
using Melvimex.Caching;

namespace Melvimex.Office.Interop.Mail
{
    internal class EmailAddressCacheProvider : IEmailAddressCacheProvider
    {
        private readonly ICacheProvider _cache;

        public EmailAddressCacheProvider(ICacheProvider cache)
        {
            _cache = cache;
        }

        public string Get(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return null;

            string cacheKey = GetCacheKey(key);

            return _cache.Get<string>(cacheKey);
        }

        public void Set(string key, string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(emailAddress))
                return;

            string cacheKey = GetCacheKey(key);
            _cache.Set(cacheKey, emailAddress);
        }

        private string GetCacheKey(string mailEntryId)
        {
            // For key abc this yields EmailAddressCacheProvider_abc.
            return $"{nameof(EmailAddressCacheProvider)}_{mailEntryId}";
        }
    }
}
