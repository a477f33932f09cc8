// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System.Collections.Generic;

namespace Snowplow.Tracker.Models
{
    /// <summary>Fields describing who and where an event comes from, added to every event's payload.</summary>
    public class Subject
    {
        internal Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();

        public Subject SetPlatform(Platform platform)
        {
            Fields["p"] = platform.ToString().ToLowerInvariant();
            return this;
        }

        public Subject SetLang(string language)
        {
            Fields["lang"] = language;
            return this;
        }

        public Subject SetUseragent(string userAgent)
        {
            Fields["ua"] = userAgent;
            return this;
        }

        internal Subject SetUserId(string userId)
        {
            Fields["uid"] = userId;
            return this;
        }
    }
}
