/*
 * Wraps a generic cache so that messages are stored and fetched by their id under a derived string
 * key, with entries expiring after one year.
 */
using System;
using Melvimex.Caching;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Messages
{
    internal class MelvimexMessageCacheProvider : IMelvimexMessageCacheProvider
    {
        private readonly ICacheProvider _cache;

        public MelvimexMessageCacheProvider(ICacheProvider cache)
        {
            _cache = cache;
        }

        public void Set(IMelvimexMessageBase message)
        {
            // A null message makes the expression null, and `!= false` catches that, so both null
            // messages and empty ids are skipped.
            if (message?.MelvimexMessageId.IsEmpty() != false)
            {
                return;
            }

            string key = GetCacheKey(message.MelvimexMessageId);
            _cache.Set(key, message, DateTimeOffset.Now.AddYears(1));
        }

        public IMelvimexMessageBase Get(MelvimexMessageId melvimexMessageId)
        {
            if (melvimexMessageId.IsEmpty())
            {
                return null;
            }

            string key = GetCacheKey(melvimexMessageId);
            return _cache.Get<IMelvimexMessageBase>(key);
        }

        private string GetCacheKey(MelvimexMessageId melvimexMessageId)
        {
            // The key embeds the id's string form, so equal strings map to the same entry.
            return $"MelvimexMessage_{melvimexMessageId}";
        }
    }
}
