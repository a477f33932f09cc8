/*
 * Turns an ISO-8601 style duration string into a TimeConstruct of days, hours and weeks, and maps
 * between the UI's and the API's expiration enums. The parser walks the string once, buffering
 * digits until a letter arrives. GetCorrectTimePart then parses that buffer and writes it into the
 * one shared result, according to the letter and whether a T has been seen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Time.Model;
using Melvimex.Messages;

namespace Melvimex.Internal.WPF.Custom
{
    public static class DateTimeOffsetHelper
    {
        /// <summary>
        /// Parses an ISO-8601 duration such as "P1DT12H". Null, empty or input not starting with
        /// "P" gives an empty TimeConstruct. Minutes are added to the hours already read:
        /// "P1DT2H30M" ends with Hours 3.
        /// </summary>
        public static TimeConstruct DateTimeOffsetToTimeConstruct(string dateTimeOffset)
        {
            // Flips at T, so an M before it means months and an M after it means minutes.
            bool beforeT = true;

            var toReturn = new TimeConstruct();
            if (!string.IsNullOrEmpty(dateTimeOffset) && dateTimeOffset.StartsWith("P"))
            {
                var currentTimeValue = new List<char>();

                // Starts at 1 to skip the leading P.
                for (int i = 1; i < dateTimeOffset.Length; i++)
                {
                    var currentChar = dateTimeOffset.ToUpper()[i];
                    if (currentChar >= 'A' && currentChar <= 'Z')
                    {
                        if (dateTimeOffset.ToUpper()[i] == 'T')
                            beforeT = false;

                        // Also called for T itself, whose buffer is normally empty and fails to
                        // parse, so it writes nothing.
                        GetCorrectTimePart(dateTimeOffset[i], currentTimeValue, beforeT, ref toReturn);

                        // Clearing after each designator gives every letter only the digits read
                        // since the previous letter.
                        currentTimeValue.Clear();
                    }
                    else
                    {
                        currentTimeValue.Add(dateTimeOffset[i]);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Puts timeValue into the one field named by the type; any other type value gives an empty
        /// TimeConstruct.
        /// </summary>
        public static TimeConstruct GetTimeConstruct(double timeValue, TimeConstructType timeConstructType)
        {
            var toReturn = new TimeConstruct();
            switch (timeConstructType)
            {
                case TimeConstructType.Hour:
                    toReturn.Hours = timeValue;
                    break;

                case TimeConstructType.Day:
                    toReturn.Days = timeValue;
                    break;

                case TimeConstructType.Week:
                    toReturn.Weeks = timeValue;
                    break;
            }
            return toReturn;
        }

        /// <summary>
        /// Null, or any action other than Revoke, maps to Delete.
        /// </summary>
        public static ExpirationMethod FromAPIEnum(this EMessageExpirationAction? eMessageExpirationAction)
        {
            return eMessageExpirationAction == EMessageExpirationAction.Revoke ? ExpirationMethod.Revoke : ExpirationMethod.Delete;
        }

        /// <summary>
        /// Every value other than Revoke maps to Delete, mirroring FromAPIEnum.
        /// </summary>
        public static EMessageExpirationAction ToAPIEnum(this ExpirationMethod eExpirationMethod)
        {
            return eExpirationMethod == ExpirationMethod.Revoke ? EMessageExpirationAction.Revoke : EMessageExpirationAction.Delete;
        }

        private static void GetCorrectTimePart(char letter, List<char> currentTimeValue, bool datePart, ref TimeConstruct toReturn)
        {
            // A decimal comma becomes a point before the invariant parse, so "P1,5D" gives Days
            // 1.5.
            var currentTimeVal = new string(currentTimeValue.ToArray()).Replace(',', '.');

            // A buffer that fails to parse, such as an empty one, leaves the result untouched.
            if (double.TryParse(currentTimeVal, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
                switch (letter)
                {
                    case 'D':
                        toReturn.Days = result;
                        break;

                    case 'H':
                        toReturn.Hours = result;
                        break;

                    case 'M':
                        // Before T, months replace Days: "P2M" gives 2 × 30.44 = 60.88, rounded to
                        // 61. After T, minutes add rounded hours: "PT30M" adds 0.5 rounded away
                        // from zero to 1, while "PT20M" adds 0.
                        if (datePart)
                            toReturn.Days = Math.Max(0, Math.Round(result * 30.44, MidpointRounding.AwayFromZero));
                        else
                            toReturn.Hours += Math.Max(0, Math.Round(result / 60D, MidpointRounding.AwayFromZero));
                        break;

                    case 'S':
                        // Seconds replace Hours rather than add to them: "PT5400S" gives 1.5,
                        // rounded to 2.
                        toReturn.Hours = Math.Round(result / 3600D, MidpointRounding.AwayFromZero);
                        break;

                    case 'W':
                        toReturn.Weeks = result;
                        break;

                    case 'Y':
                        // Years replace Weeks: "P2Y" gives 104. D, H and W likewise overwrite
                        // earlier values for their field.
                        toReturn.Weeks = Math.Max(0, Math.Round(result * 52, MidpointRounding.AwayFromZero));
                        break;
                }
        }
    }
}
