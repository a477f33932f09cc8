/*
 * Immutable pairing of a token string with its lifetime; HasValue treats null, empty or whitespace
 * values as absent, including default(Token).
 */
using System;

namespace Melvimex.Http
{
    public readonly struct Token
    {
        public string Value { get; }
        public bool HasValue => !string.IsNullOrWhiteSpace(Value);
        public TimeSpan TimeToLive { get; }

        public Token(string tokenValue, TimeSpan timeToLive)
        {
            Value = tokenValue;
            TimeToLive = timeToLive;
        }
    }
}
