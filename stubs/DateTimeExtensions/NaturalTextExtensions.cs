// Stand-in for the DateTimeExtensions library (no registry serves it here), written from the add-in's draft bar,
// which puts the time left until a message expires into its tooltip: ToNaturalText gives the span between two
// moments in words, in English.
using System;

namespace DateTimeExtensions
{
    public static class NaturalTextExtensions
    {
        /// <summary>
        /// The span between from and to in its two largest non-zero calendar units, for example
        /// "1 month, 3 days" or "5 hours, 1 minute"; "0 seconds" when they are within a second. The order of the
        /// two moments does not matter.
        /// </summary>
        public static string ToNaturalText(this DateTime from, DateTime to)
        {
            var start = from <= to ? from : to;
            var end = from <= to ? to : from;

            var years = 0;
            while (years < 10000 && start.Year + years + 1 <= DateTime.MaxValue.Year && start.AddYears(years + 1) <= end)
                years++;
            var cursor = start.AddYears(years);

            var months = 0;
            while (months < 12 && cursor.AddMonths(months + 1) <= end)
                months++;
            cursor = cursor.AddMonths(months);

            var rest = end - cursor;
            var counts = new[] { years, months, rest.Days, rest.Hours, rest.Minutes, rest.Seconds };
            var units = new[] { "year", "month", "day", "hour", "minute", "second" };

            // The largest non-zero unit, and the next smaller one when it is not zero.
            var first = Array.FindIndex(counts, c => c != 0);
            if (first < 0)
                return "0 seconds";
            var text = Words(counts[first], units[first]);
            if (first + 1 < counts.Length && counts[first + 1] != 0)
                text += ", " + Words(counts[first + 1], units[first + 1]);
            return text;
        }

        private static string Words(int count, string unit)
        {
            return count + " " + unit + (count == 1 ? "" : "s");
        }
    }
}
