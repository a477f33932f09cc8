/*
 * Turns a value and a unit into a TimeConstruct, and a TimeConstruct into a point in time measured
 * from the local current time. GetTimeConstruct sets only the field that matches the unit.
 * ToDateOffset adds the weeks, days and hours in turn, skipping any field that is zero or
 * negative.
 */
using System;

namespace Melvimex.Core.Time.Model;

public static class ETimeConstructHelper
{
    public static TimeConstruct GetTimeConstruct(double? timeValue, TimeConstructType? etimeConstruct)
    {
        // Both inputs are required. An enum value not listed below still yields an all-zero
        // TimeConstruct rather than null.
        if (!timeValue.HasValue || !etimeConstruct.HasValue)
        {
            return null;
        }

        var timeConstruct = new TimeConstruct();

        if (etimeConstruct.HasValue)
        {
            switch (etimeConstruct.Value)
            {
                case TimeConstructType.Hour:
                    timeConstruct.Hours = timeValue.Value;
                    break;
                case TimeConstructType.Day:
                    timeConstruct.Days = timeValue.Value;
                    break;
                case TimeConstructType.Week:
                    timeConstruct.Weeks = timeValue.Value;
                    break;
            }
        }

        return timeConstruct;
    }

    public static DateTimeOffset? ToDateOffset(double? timeValue, TimeConstructType? etimeConstruct)
    {
        // Null whenever either input is missing, so the result is null too.
        var construct = GetTimeConstruct(timeValue, etimeConstruct);
        if (construct == null)
        {
            return null;
        }

        return ToDateOffset(construct);
    }

    public static DateTimeOffset ToDateOffset(TimeConstruct timeToExpiration)
    {
        // Local time is used, so the returned offset carries the machine's local offset.
        var dateTime = DateTime.Now;

        if (timeToExpiration.Weeks > 0)
        {
            // Whole weeks are added as whole days and the fractional part as fractional days, so
            // 1.5 weeks adds 7 days and then 3.5 days.
            dateTime = dateTime.AddDays((int)Math.Truncate(timeToExpiration.Weeks) * 7);

            if (timeToExpiration.Weeks % 1 != 0)
            {
                dateTime = dateTime.AddDays(7 * (timeToExpiration.Weeks - Math.Truncate(timeToExpiration.Weeks)));
            }
        }

        if (timeToExpiration.Days > 0)
        {
            dateTime = dateTime.AddDays(timeToExpiration.Days);
        }

        // Example: 2 days and 3 hours ends 51 hours after now.
        if (timeToExpiration.Hours > 0)
        {
            dateTime = dateTime.AddHours(timeToExpiration.Hours);
        }

        return dateTime;
    }
}
