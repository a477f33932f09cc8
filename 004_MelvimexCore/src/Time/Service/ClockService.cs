/*
 * Returns the current time as a DateTimeOffset, either with the local offset or in UTC, through
 * IClockService.
 */
#region

using System;
using Melvimex.Core.Time.Service.Contracts;

#endregion

namespace Melvimex.Core.Time.Service;

public class ClockService : IClockService
{
    public DateTimeOffset Now()
    {
        return DateTimeOffset.Now;
    }

    public DateTimeOffset UtcNow()
    {
        return DateTimeOffset.UtcNow;
    }
}
