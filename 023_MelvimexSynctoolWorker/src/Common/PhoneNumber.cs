/*
 * Normalizes a phone number to E.164 with the PhoneNumbers library, parsing it against a default
 * region, and uses that canonical string for equality, hashing and display. Numbers the library
 * cannot parse or judges invalid get an empty canonical form and count as invalid. A lazily built
 * list pairs regions with their calling codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneNumbers;

namespace Melvimex.Synctool.Worker.Common
{
	public class PhoneNumber : IComparable
	{
		private static PhoneNumberUtil _phoneUtil;
		private static List<(int countryCode, string isoCode, string name)> _regions;

		public static List<(int countryCode, string isoCode, string name)> Regions
		{
			get
			{
				// Built on first access from the regions of the specific cultures. Regions the
				// library has no calling code for return 0 and are dropped, and Distinct removes
				// repeats from cultures that share a region.
				return _regions ?? (_regions = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)
					.Select(c => c.Name)
					.Distinct()
					.Select(c => new System.Globalization.RegionInfo(c))
					.Select(r => (countryCode: PhoneNumberUtilInstance.GetCountryCodeForRegion(r.TwoLetterISORegionName), isoCode: r.TwoLetterISORegionName,
						name: r.DisplayName))
					.Where(r => r.countryCode > 0)
					.Distinct()
					.ToList());
			}
		}

		public string Canonical { get; }

		public bool IsValid => !string.IsNullOrWhiteSpace(Canonical);

		public string Original { get; }

		private static PhoneNumberUtil PhoneNumberUtilInstance => _phoneUtil ?? (_phoneUtil = PhoneNumberUtil.GetInstance());

		private PhoneNumber(string number, string defaultRegion)
		{
			Original = number;
			Canonical = TryCastStringToValidPhoneNumber(number, defaultRegion);
		}

		public static PhoneNumber From(string number, string defaultRegion)
		{
			// Blank input gives null here instead of an invalid instance.
			return string.IsNullOrWhiteSpace(number) ? null : new PhoneNumber(number, defaultRegion);
		}

		int IComparable.CompareTo(object obj)
		{
			return obj is PhoneNumber ? (obj as PhoneNumber).Canonical.CompareTo(Canonical) : 0;
		}

		public static bool operator !=(PhoneNumber x, PhoneNumber y)
		{
			return !(x == y);
		}

		public static bool operator ==(PhoneNumber x, PhoneNumber y)
		{
			return ReferenceEquals(x, y) || (!(x is null) && !(y is null) && x.Canonical == y.Canonical);
		}

		public override bool Equals(object obj)
		{
			return obj is PhoneNumber phoneObj && this == phoneObj;
		}

		public override int GetHashCode()
		{
			return Canonical?.GetHashCode() ?? 0;
		}

		public override string ToString()
		{
			return Canonical;
		}

		private static string TryCastStringToValidPhoneNumber(string rawNumber, string defaultRegion)
		{
			try
			{
				// A number written with a leading '+' carries its own country code; otherwise the
				// default region supplies it. Parse errors end in the empty catch below, which
				// yields an empty result.
				var phoneNumber = PhoneNumberUtilInstance.Parse(rawNumber, defaultRegion);
				if (phoneNumber != null && PhoneNumberUtilInstance.IsValidNumber(phoneNumber))
				{
					return PhoneNumberUtilInstance.Format(phoneNumber, global::PhoneNumbers.PhoneNumberFormat.E164);
				}
			}
			catch
			{
			}

			return string.Empty;
		}
	}
}
