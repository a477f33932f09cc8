using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Resources;

namespace Melvimex.Internal.WPF.Custom
{
    /// <summary>
    /// Auto select and uitlity functions when typing in the phonenumber for the UserProfile.
    /// Uses a specific keyset that has been lifted from github libphonenumber as external resource.
    /// See local DevDocs (https://github.com/google/libphonenumber/tree/master/resources/metadata) for link
    /// </summary>
    public static class PhoneRegionHelper
    {
        /// <summary>
        /// Returns -1 when no entry has that ISO code.
        /// </summary>
        public static int GetIndexFromRegion(string region, List<CountryIsoCodeName> countryData)
            => countryData.IndexOf(countryData.FirstOrDefault(x => x.IsoCode == region));

        /// <summary>
        /// Get the region based on user-typed phonenumber (+123...) and the currentRegion.
        /// Returns the currentRegion if the userInput is empty.
        /// </summary>
        public static string GetRegionFromPhoneNumber(string userInput, List<CountryIsoCodeName> countryData, string currentRegion, bool defaultToUserInput)
        {
            // An empty detection falls back to currentRegion below, so callers always get
            // currentRegion when nothing matches.
            string detectedPhoneRegion = string.Empty;

            if (userInput != null && countryData != null)
            {
                if (userInput.StartsWith("+") || userInput.StartsWith("00"))    //user is typing in a new number with '+'
                {
                    // Both "+" and "00" international prefixes are removed before matching the
                    // country calling code.
                    string phonenumber = userInput.StartsWith("+") ? userInput.Remove(0, 1) : userInput.Remove(0, 2);
                    detectedPhoneRegion = ReturnCorrectCountry(countryData, phonenumber);
                }
                else                                                    //user is typing in a local (or guessed) number.
                {
                    if (defaultToUserInput) //user has opted in for default (among non-region) behaviour regarding the phone numbers
                    {
                        detectedPhoneRegion = ReturnCorrectCountry(countryData, userInput);
                    }
                    else                    //user has opted in for region agnostic behaviour regarding the phone numbers
                    {
                        detectedPhoneRegion = currentRegion;
                    }
                }
            }

            if (string.IsNullOrEmpty(detectedPhoneRegion))
            {
                detectedPhoneRegion = currentRegion;
            }

            return detectedPhoneRegion;
        }

        /// <summary>
        /// Get the region based on user typed text in the propertygrid.
        /// As soon as one section in the list has a match, break out and return that.
        /// </summary>
        /// <returns>the region ISO 3166-1-alpha-2 region code</returns>
        public static string GetRegionFromTypedText(List<char> typedText, List<CountryIsoCodeName> countryData, string currentRegion)
        {
            string detectedPhoneRegion = currentRegion;

            try
            {
                foreach (CountryIsoCodeName countryToCheck in countryData)
                {
                    bool match = true;
                    for (int i = 0; i < typedText.Count; i++)
                    {
                        // typedText is compared against the upper-cased country name, so callers
                        // must pass upper-case characters. Names shorter than the typed text do
                        // not match.
                        if (i >= countryToCheck.CountryName.Length || countryToCheck.CountryName.ToUpper()[i] != typedText[i])
                        {
                            match = false;
                            break;
                        }
                    }

                    //match means found region, the country can be < 1 visible character here. So if '0' is matched, that won't on its own be a valid match.
                    if (match && typedText.Count > 0)
                    {
                        detectedPhoneRegion = countryToCheck.IsoCode;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }

            return detectedPhoneRegion;
        }

        #region Area Determination

        /// <summary>
        /// Determine if the areacode that follows the "US +1" should be associated with whatever region-id. We check for types: fixed, mobile and tollfree
        /// </summary>
        private static string DetermineAreaInAmerica(string phoneNumber)
        {
            // Numbers starting with "1" are shared by several regions; the first 4 digits,
            // including the leading 1, are looked up in the area code table.
            string definition = string.Empty;

            // Fewer than 4 digits cannot identify an area yet, so "US" is assumed. A failed parse
            // or a missing table returns empty, so the caller falls back to currentRegion.
            if (phoneNumber.Length < 4)
            {
                definition = "US";
            }
            else
            {
                if (int.TryParse(phoneNumber.Substring(0, 4), out int areaCode) && CountryCodes.AmericanData != null)
                {
                    definition = CountryCodes.AmericanData.FirstOrDefault(
                    y => y.Value.Any(z =>
                    z == areaCode))
                        .Key ?? "US";
                }
            }
            return definition;
        }

        /// <summary>
        /// Determine if the areacode that follows the "GB +44" should be associated with whatever region-id. We check for types: fixed and mobile.
        /// </summary>
        private static string DetermineAreaInGB(string phoneNumber)
        {
            string definition = string.Empty;

            // The 6-digit prefix includes the "44" country code plus four digits of the area code.
            if (phoneNumber.Length < 6)
            {
                definition = "GB";
            }
            else
            {
                if (int.TryParse(phoneNumber.Substring(0, 6), out int areaCode) && CountryCodes.GBData != null)
                {
                    definition = CountryCodes.GBData.FirstOrDefault(
                    y => y.Value.Any(z =>
                    z == areaCode))
                        .Key ?? "GB";
                }
            }
            return definition;
        }

        /// <summary>
        /// Determine if the areacode that follows the "FI +358" should be associated with whatever region-id. We check for types: fixed and mobile.
        /// Aaland-islands are an exception to the rule
        /// </summary>
        private static string DetermineAreaInFinland(string phoneNumber)
        {
            string definition = string.Empty;

            if (phoneNumber.Length < 5)
            {
                definition = "FI";
            }
            else
            {
                if (int.TryParse(phoneNumber.Substring(0, 5), out int areaCode))
                {
                    // Only the 5-digit prefix 35818 maps to "AX"; every other +358 number stays
                    // "FI".
                    definition = areaCode == 35818 ? "AX" : "FI";
                }
            }
            return definition;
        }

        #endregion Area Determination

        #region Control

        /// <summary>
        /// Exceptions are logged and give an empty result, so the caller falls back to
        /// currentRegion.
        /// </summary>
        private static string ReturnCorrectCountry(List<CountryIsoCodeName> countrydata, string phoneNumber)
        {
            string definition = string.Empty;
            try
            {
                if (phoneNumber.StartsWith("1"))
                {
                    definition = DetermineAreaInAmerica(phoneNumber);
                }
                else if (phoneNumber.StartsWith("44"))
                {
                    definition = DetermineAreaInGB(phoneNumber);
                }
                else if (phoneNumber.StartsWith("358"))
                {
                    definition = DetermineAreaInFinland(phoneNumber);
                }
                else
                {
                    string tempNumber = string.Empty;
                    // The prefix grows one digit at a time and the shortest matching calling code
                    // wins. For example, "3161..." tries "3" and then matches "31".
                    foreach (char number in phoneNumber)
                    {
                        tempNumber = string.Format("{0}{1}", tempNumber, number);
                        if (countrydata.Any(x => x.CountryCode.ToString() == tempNumber))
                        {
                            definition = countrydata.FirstOrDefault(x => x.CountryCode.ToString() == tempNumber).IsoCode;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }

            return definition;
        }

        #endregion Control
    }
}
