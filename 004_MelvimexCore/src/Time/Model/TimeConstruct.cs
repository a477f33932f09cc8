/*
 * Duration split into weeks, days and hours. The two getters choose a field by positive value in
 * opposite orders: the unit checks hours first and the value checks weeks first, so they agree
 * only when exactly one field is positive.
 */
namespace Melvimex.Core.Time.Model;

public class TimeConstruct
{
    public double Days { get; set; }

    public double Hours { get; set; }

    public double Weeks { get; set; }

    public TimeConstructType? GetCorrectTimeConstruct()
    {
        if (Hours > 0) return TimeConstructType.Hour;
        if (Days > 0) return TimeConstructType.Day;
        if (Weeks > 0) return TimeConstructType.Week;

        return null;
    }

    public double? GetCorrectTimeValue()
    {
        if (Weeks > 0) return Weeks;
        if (Days > 0) return Days;
        if (Hours > 0) return Hours;

        return null;
    }
}
