/*
 * Draws doubles and integers from a cryptographic random number generator.
 */
#region

using System;
using System.Security.Cryptography;

#endregion

namespace Melvimex.Core.Time.Extensions;

public static class RandomNumberGeneratorExtensions
{
    public static double NextDouble(this RandomNumberGenerator randomNumberGenerator)
    {
        var data = new byte[8];
        randomNumberGenerator.GetBytes(data);
        // Keeping the top 53 bits and dividing by 2^53 gives a value in [0, 1) at full double
        // precision. All ones gives (2^53 - 1) / 2^53.
        var randomUint64 = BitConverter.ToUInt64(data, 0) >> 11;

        return randomUint64 / (double)(1UL << 53);
    }

    public static int NextInteger(this RandomNumberGenerator randomNumberGenerator, int maxValue = int.MaxValue)
    {
        var data = new byte[4];
        randomNumberGenerator.GetBytes(data);
        var randomUint32 = Math.Abs(BitConverter.ToInt32(data, 0));
        // For a positive maxValue the result lies in [0, maxValue). A maxValue of 0 throws
        // DivideByZeroException.
        return randomUint32 % maxValue;
    }
}
