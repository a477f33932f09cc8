/*
 * Checks that an address with surrounding spaces and mixed case is valid, has a lower-case domain,
 * equals the same address in other casing, and that plain text is invalid.
 */
using Melvimex.Synctool.Worker.Common;
using Xunit;

namespace Melvimex.Tests.Synctool
{
	public class EmailAddressTests
	{
		[Fact]
		public void AddressesCompareByCanonicalForm()
		{
			var address = new EmailAddress("  John.Doe@EXAMPLE.com ");

			Assert.True(address.IsValid);
			Assert.Equal("example.com", address.Domain);
			Assert.True(EmailAddress.IsEqual("john.doe@example.com", "JOHN.DOE@Example.COM"));
			Assert.False(EmailAddress.IsValidEmail("not an address"));
		}
	}
}
