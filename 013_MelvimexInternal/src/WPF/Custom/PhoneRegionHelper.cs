/*
 * Works out a phone region code either from a dialled number or from typed country-name letters.
 * GetRegionFromPhoneNumber strips an international prefix and hands the digits to
 * ReturnCorrectCountry. That method uses area-code tables for calling codes 1 and 44, a fixed
 * check for 358, and a shortest-prefix match against the country list for the rest. Both region
 * lookups fall back to the caller's current region when nothing is found.
 */
using PhoneNumbers;
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models;

namespace Melvimex.Internal.WPF.Custom
{
    public static class PhoneRegionHelper
    {
        public static int GetIndexFromRegion(string region, List<CountryIsoCodeName> countryData)
        {
            // Finds the first entry whose IsoCode equals region, then searches the list again for
            // that entry's position.
            return countryData.IndexOf(countryData.FirstOrDefault(x => x.IsoCode == region));
        }

        public static string GetRegionFromPhoneNumber(string userInput, List<CountryIsoCodeName> countryData,
                string currentRegion, bool defaultToUserInput)
        {
            string region = string.Empty;

            if (userInput != null && countryData != null)
            {
                if (userInput.StartsWith("+") || userInput.StartsWith("00"))
                {
                    // "+358181234" and "00358181234" both become "358181234", which the 358 branch
                    // maps to AX.
                    string usedUnformattedNumber = userInput.StartsWith("+") ? userInput.Remove(0, 1) : userInput.Remove(0, 2);

                    region = ReturnCorrectCountry(countryData, usedUnformattedNumber);
                }
                else
                {
                    // Without a prefix, defaultToUserInput reads the whole input as starting with
                    // a calling code; otherwise the current region is kept.
                    region = defaultToUserInput ? ReturnCorrectCountry(countryData, userInput) : currentRegion;
                }
            }

            // An empty result, from null input, an unmatched number or a failed lookup, falls back
            // to currentRegion.
            if (string.IsNullOrEmpty(region))
                region = currentRegion;

            return region;
        }

        /// <summary>
        /// Only the country names are upper-cased, so typedText must already be upper case. The
        /// first entry in list order whose name starts with all typed characters wins, and empty
        /// typedText keeps currentRegion.
        /// </summary>
        public static string GetRegionFromTypedText(List<char> typedText, List<CountryIsoCodeName> countryData, string currentRegion)
        {
            string toReturn = currentRegion;

            try
            {
                foreach (var entry in countryData)
                {
                    bool found = true;
                    for (int i = 0; i < typedText.Count; i++)
                    {
                        if (i >= entry.CountryName.Length || entry.CountryName.ToUpper()[i] != typedText[i])
                        {
                            found = false;
                            break;
                        }
                    }
                    if (found && typedText.Count > 0)
                    {
                        toReturn = entry.IsoCode;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e);
            }

            return toReturn;
        }

        private static string DetermineAreaInAmerica(string phoneNumber)
        {
            // Fewer than four digits ("1" plus a three-digit area code) defaults to US.
            if (phoneNumber.Length < 4)
                return "US";

            // Example: "1416…" gives 1416, which is searched for in the code lists of
            // AmericanData; a code found in no list gives a null key and so US.
            if (int.TryParse(phoneNumber.Substring(0, 4), out int areaCode))
            {
                if (Internal.WPF.Resources.CountryCodes.AmericanData != null)
                    return Internal.WPF.Resources.CountryCodes.AmericanData.FirstOrDefault(y => y.Value.Any(z => z == areaCode)).Key ?? "US";
            }
            // A non-numeric prefix, or missing table data, gives an empty string, which the caller
            // replaces with currentRegion.
            return string.Empty;
        }

        private static string DetermineAreaInGB(string phoneNumber)
        {
            // GB works the same way on six digits: "44" plus four.
            if (phoneNumber.Length < 6)
                return "GB";

            if (int.TryParse(phoneNumber.Substring(0, 6), out int areaCode))
            {
                if (Internal.WPF.Resources.CountryCodes.GBData != null)
                    return Internal.WPF.Resources.CountryCodes.GBData.FirstOrDefault(y => y.Value.Any(z => z == areaCode)).Key ?? "GB";
            }
            return string.Empty;
        }

        private static string DetermineAreaInFinland(string phoneNumber)
        {
            if (phoneNumber.Length < 5)
                return "FI";

            // Only the five-digit prefix 35818 maps to AX; every other parsable prefix gives FI.
            if (int.TryParse(phoneNumber.Substring(0, 5), out int areaCode))
            {
                if (areaCode == 35818)
                    return "AX";
                else
                    return "FI";
            }
            return string.Empty;
        }

        private static string ReturnCorrectCountry(List<CountryIsoCodeName> countrydata, string phoneNumber)
        {
            string temporaryCountryCode = string.Empty;
            try
            {
                if (phoneNumber.StartsWith("1"))
                {
                    temporaryCountryCode = DetermineAreaInAmerica(phoneNumber);
                }
                else if (phoneNumber.StartsWith("44"))
                {
                    temporaryCountryCode = DetermineAreaInGB(phoneNumber);
                }
                else if (phoneNumber.StartsWith("358"))
                {
                    temporaryCountryCode = DetermineAreaInFinland(phoneNumber);
                }
                else
                {
                    // Digits are added one at a time and the first prefix equal to some entry's
                    // CountryCode wins, so "4930…" tries "4", then "49", and stops at the first
                    // that matches.
                    string tempNumber = string.Empty;
                    foreach (char digit in phoneNumber)
                    {
                        tempNumber = $"{tempNumber}{digit}";
                        if (countrydata.Any(x => x.CountryCode.ToString() == tempNumber))
                        {
                            temporaryCountryCode = countrydata.FirstOrDefault(x => x.CountryCode.ToString() == tempNumber).IsoCode;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged, and the code found so far, usually empty, is returned.
                MelvimexCore.Get<ILogger>().LogException(e);
            }
            return temporaryCountryCode;
        }
    }
}
