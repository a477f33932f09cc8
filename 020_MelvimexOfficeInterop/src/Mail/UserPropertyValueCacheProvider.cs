/*
 * Keeps user property values in the shared cache provider, under keys built from the message ID
 * and the lowercased property name. Because the name is lowercased, "Category" and "category"
 * share one entry. A null message ID or a blank property name makes Set and Remove do nothing and
 * makes Get return null, so such input never reaches the cache.
 */
using Melvimex.Caching;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Mail
{
    internal class UserPropertyValueCacheProvider : IUserPropertyValueCacheProvider
    {
        private readonly ICacheProvider _cache;

        public UserPropertyValueCacheProvider(ICacheProvider cache)
        {
            _cache = cache;
        }

        public void Set(MelvimexMessageId melvimexMessageId, string propertyName, string propertyValue)
        {
            // Guarding here also keeps the key builder from calling ToLowerInvariant on a null
            // name.
            if (string.IsNullOrWhiteSpace(propertyName) || melvimexMessageId == null)
            {
                return;
            }

            var cacheKey = GetCacheKey(melvimexMessageId, propertyName);

            _cache.Set(cacheKey, propertyValue);
        }

        public string? Get(MelvimexMessageId melvimexMessageId, string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName) || melvimexMessageId == null)
            {
                return null;
            }

            var cacheKey = GetCacheKey(melvimexMessageId, propertyName);

            return _cache.Get<string>(cacheKey);
        }

        public void Remove(MelvimexMessageId melvimexMessageId, string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName) || melvimexMessageId == null)
            {
                return;
            }

            var cacheKey = GetCacheKey(melvimexMessageId, propertyName);

            _cache.Remove<string>(cacheKey);
        }

        private string GetCacheKey(MelvimexMessageId melvimexMessageId, string propertyName)
        {
            // A message ID whose string form is "M1" and the name "Category" give
            // "M1_userProperty_category".
            return $"{melvimexMessageId}_userProperty_{propertyName.ToLowerInvariant()}";
        }
    }
}
