/*
 * Adds random jitter to a TimeSpan using one cryptographic generator per thread, so concurrent
 * calls share no generator. Randomize scales the time within plus or minus spread, RandomizeHigher
 * only upward and RandomizeLower only downward, each by at most spread.
 */
#region

using System;
using System.Security.Cryptography;
using System.Threading;

#endregion

namespace Melvimex.Core.Time.Extensions;

public static class TimeSpanExtensions
{
    private const double DefaultSpread = 0.25;

    private static readonly ThreadLocal<RandomNumberGenerator> _random = new(RandomNumberGenerator.Create);

    public static RandomNumberGenerator RandomNumberGenerator => _random.Value;

    public static TimeSpan Randomize(this TimeSpan time, double spread = DefaultSpread)
    {
        // The factor lies in [-spread, spread). With the default 0.25 and 10 s, the result falls
        // in (7.5 s, 12.5 s].
        var randomFactor = 2 * (RandomNumberGenerator.NextDouble() - 0.5) * spread;
        return TimeSpan.FromMilliseconds(time.TotalMilliseconds * (1 - randomFactor));
    }

    public static TimeSpan RandomizeHigher(this TimeSpan time, double spread = DefaultSpread)
    {
        // With the default spread, 10 s gives a result in [10 s, 12.5 s).
        var randomFactor = RandomNumberGenerator.NextDouble() * spread;
        return TimeSpan.FromMilliseconds(time.TotalMilliseconds * (1 + randomFactor));
    }

    public static TimeSpan RandomizeLower(this TimeSpan time, double spread = DefaultSpread)
    {
        // With the default spread, 10 s gives a result in (7.5 s, 10 s].
        var randomFactor = RandomNumberGenerator.NextDouble() * spread;
        return TimeSpan.FromMilliseconds(time.TotalMilliseconds * (1 - randomFactor));
    }
}
