/*
 * Checks which region the phone region helper picks for a typed number, given a country list and
 * the current region.
 */
using System.Collections.Generic;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Custom;
using Xunit;

namespace Melvimex.Tests.InternalWpf
{
	// The region the phone number fields (Recipient 2FA, contact details) pick for a typed number.
	public class PhoneRegionHelperTests
	{
		/// <summary>
		/// Only three countries are listed, yet the expected AS, GG, GB, AX and FI show that
		/// regions are found beyond this list from the calling code and the digits after it.
		/// </summary>
		private static readonly List<CountryIsoCodeName> Countries = new List<CountryIsoCodeName>
		{
			new CountryIsoCodeName { CountryCode = 31, CountryName = "Netherlands", IsoCode = "NL" },
			new CountryIsoCodeName { CountryCode = 49, CountryName = "Germany", IsoCode = "DE" },
			new CountryIsoCodeName { CountryCode = 1, CountryName = "United States", IsoCode = "US" },
		};

		[Theory]
		[InlineData("+4930123456", "DE")]
		[InlineData("0031201234567", "NL")]
		[InlineData("+16845551234", "AS")]
		[InlineData("+19995551234", "US")]
		[InlineData("+441481712345", "GG")]
		[InlineData("+442071234567", "GB")]
		[InlineData("+35818123456", "AX")]
		[InlineData("+3589123456", "FI")]
		public void InternationalNumberGivesTheRegionOfItsCallingAndAreaCode(string typed, string region)
		{
			Assert.Equal(region, PhoneRegionHelper.GetRegionFromPhoneNumber(typed, Countries, "NL", false));
		}

		[Fact]
		public void LocalOrUnknownNumberKeepsTheCurrentRegion()
		{
			// A number with one leading zero, or one with an unknown calling code, keeps the
			// current region. With the last argument true, digits without a prefix are read as
			// international, so 49 gives DE.
			Assert.Equal("NL", PhoneRegionHelper.GetRegionFromPhoneNumber("0612345678", Countries, "NL", false));
			Assert.Equal("NL", PhoneRegionHelper.GetRegionFromPhoneNumber("+999123", Countries, "NL", false));
			Assert.Equal("DE", PhoneRegionHelper.GetRegionFromPhoneNumber("4930123456", Countries, "NL", true));
		}
	}
}
