/*
 * Abstracts the clock, giving the current time as a local offset or in UTC.
 */
using System;

namespace Melvimex.Core.Time.Service.Contracts
{
    public interface IClockService
    {
        DateTimeOffset Now();
        DateTimeOffset UtcNow();
    }
}
