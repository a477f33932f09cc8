/*
 * Converts ISO 8601 duration text into a TimeConstruct and maps between two expiration enums.
 * DateTimeOffsetToTimeConstruct walks the text after the leading P and buffers non-letter
 * characters until a letter arrives. It then hands the buffer, the letter and a date/time flag to
 * GetCorrectTimePart, which parses the number and writes it into the one TimeConstruct passed by
 * ref. Because the flag flips at T, an M means months before T and minutes after it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Time.Model;
using Melvimex.Messages;

namespace Melvimex.Internal.WPF.Custom
{
    public static class DateTimeOffsetHelper
    {
        /// <summary>
        /// Convert an ISO 8601 duration string (e.g. "P1DT2H") into a TimeConstruct.
        /// </summary>
        public static TimeConstruct DateTimeOffsetToTimeConstruct(string dateTimeOffset)
        {
            // Starts true and flips once at T; nothing sets it back, so every letter after T is
            // read as a time part.
            bool datePart = true;
            TimeConstruct tc = new TimeConstruct();
            // Null, empty or text not starting with an upper-case P returns a default
            // TimeConstruct.
            if (!string.IsNullOrEmpty(dateTimeOffset) && dateTimeOffset.StartsWith("P"))
            {
                List<char> inputValues = new List<char>();
                for (int i = 1; i < dateTimeOffset.Length; i++)  // Start at 1, as the first character is always "P"
                {
                    // Characters outside A-Z, such as digits, comma, dot or minus, are buffered as
                    // the number; for "P1DT2H" the code buffers 1, reaches D and sets Days = 1,
                    // reaches T with an empty buffer and sets nothing, then buffers 2 and reaches
                    // H, setting Hours = 2.
                    if (dateTimeOffset.ToUpper()[i] < 65 || dateTimeOffset.ToUpper()[i] > 90)   //A-Z
                    {
                        inputValues.Add(dateTimeOffset[i]);
                    }
                    else
                    {
                        if (dateTimeOffset.ToUpper()[i] == 'T')
                        {
                            datePart = false;
                        }
                        GetCorrectTimePart(
                            dateTimeOffset[i],
                            inputValues,
                            datePart,
                            ref tc);

                        // Clearing after each letter keeps one part's digits from running into the
                        // next.
                        inputValues.Clear();
                    }
                }
            }

            return tc;
        }

        /// <summary>
        /// Only Hours, Days and Weeks are filled; any other TimeConstructType returns an empty
        /// TimeConstruct.
        /// </summary>
        public static TimeConstruct GetTimeConstruct(double timeValue, TimeConstructType timeConstructType)
        {
            TimeConstruct timeConstruct = new TimeConstruct();

            switch (timeConstructType)
            {
                case TimeConstructType.Hours:
                    timeConstruct.Hours = (double)timeValue;
                    break;
                case TimeConstructType.Days:
                    timeConstruct.Days = (double)timeValue;
                    break;
                case TimeConstructType.Weeks:
                    timeConstruct.Weeks = (double)timeValue;
                    break;
                default:
                    break;
            }
            return timeConstruct;
        }

        /// <summary>
        /// Null and every value other than Archive map to Delete.
        /// </summary>
        public static ExpirationMethod FromAPIEnum(this EMessageExpirationAction? eMessageExpirationAction)
        {
            return eMessageExpirationAction switch
            {
                EMessageExpirationAction.Archive => ExpirationMethod.Archive,
                _ => ExpirationMethod.Delete,
            };
        }

        /// <summary>
        /// The reverse mapping: only Archive stays Archive, and everything else becomes Delete.
        /// </summary>
        public static EMessageExpirationAction ToAPIEnum(this ExpirationMethod eExpirationMethod)
        {
            return eExpirationMethod switch
            {
                ExpirationMethod.Archive => EMessageExpirationAction.Archive,
                _ => EMessageExpirationAction.Delete,
            };
        }

        private static void GetCorrectTimePart(char letter, List<char> currentTimeValue, bool datePart, ref TimeConstruct toReturn)
        {
            // Replacing commas lets "1,5" parse as 1.5; an empty buffer, as at T, fails TryParse,
            // so that letter is skipped.
            string numString = new string(currentTimeValue.ToArray()).Replace(',', '.');
            // NumberStyles.Any to include both , and (.) in double parsing although in the international invariant culture only point(.) is a thing.
            if (double.TryParse(numString, NumberStyles.Any, CultureInfo.InvariantCulture, out double num))
            {
                // Matches the letter as it is written in the input, so only upper-case letters
                // reach these cases.
                switch (letter)
                {
                    // Days and months both write Days, so in P1M5D the later D leaves Days at 5.
                    case 'D':   // Days
                        toReturn.Days = num;
                        break;
                    case 'H':   // Hours
                        toReturn.Hours = num;
                        break;
                    case 'M':   // Minutes & Months 
                        // A month counts as 30.44 days, e.g. P2M gives 61 days. Minutes go to
                        // whole hours, e.g. PT90M gives 2 hours, added to any hours already read.
                        if (datePart)   // Months
                            toReturn.Days = Math.Max(0, Math.Round(num * 30.44, MidpointRounding.AwayFromZero));
                        else            // Minutes
                            toReturn.Hours += Math.Max(0, Math.Round(num / 60, MidpointRounding.AwayFromZero));
                        break;
                    case 'W':   // Weeks
                        toReturn.Weeks = num;
                        break;
                    case 'S':   // Seconds
                        // Seconds replace Hours instead of adding to them: PT7200S gives 2 hours,
                        // and PT1800S rounds 0.5 away from zero to 1.
                        toReturn.Hours = Math.Round(num / 3600, MidpointRounding.AwayFromZero);
                        break;
                    case 'Y':   // Years
                        // Years are stored as 52 weeks each, so P2Y gives 104; this shares the
                        // Weeks field with W, and whichever comes last wins.
                        toReturn.Weeks = Math.Max(0, Math.Round(num * 52, MidpointRounding.AwayFromZero));
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
