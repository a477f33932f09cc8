/*
 * Wraps an email address string with a canonical form used for equality, hashing and display:
 * surrounding whitespace is trimmed, the local part is lower-cased, and the host is normalized
 * through IDN mapping and checked as a host name. Input that fails any of these steps yields a
 * null canonical form, which makes the instance invalid instead of throwing. The equality
 * operators, Equals and GetHashCode all compare through that canonical string.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Melvimex.Synctool.Worker.Common
{
	public class EmailAddress : IComparable
	{
		private static readonly IdnMapping _idn = new IdnMapping();
		public static EmailAddress Invalid => new EmailAddress("");
		public string Canonical { get; }

		public string Domain => Canonical?.Split('@')?.LastOrDefault();
		public string Alias => Canonical?.Split('@')?.FirstOrDefault();

		public bool IsValid => !string.IsNullOrWhiteSpace(Canonical);

		public string Original { get; }

		public EmailAddress(string emailAddress)
		{
			Original = emailAddress;
			Canonical = ToCanonical(emailAddress);
		}

		public static EmailAddress CreateValid(string emailAddress)
		{
			var email = new EmailAddress(emailAddress);
			return email.IsValid ? email : null;
		}

		public static bool IsEqual(string emailA, string emailB)
		{
			return new EmailAddress(emailA) == new EmailAddress(emailB);
		}

		public static bool IsValidEmail(string emailAddress)
		{
			var email = new EmailAddress(emailAddress);
			return email.IsValid;
		}

		public static string ToCanonical(string email)
		{
			if (string.IsNullOrWhiteSpace(email))
			{
				return null;
			}

			return CanonicalLowercaseEmailAddress(email.Trim());
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj is EmailAddress email)
			{
				return Canonical.CompareTo(email.Canonical);
			}

			return 0;
		}

		public static bool operator !=(EmailAddress x, EmailAddress y)
		{
			return !(x == y);
		}

		public static bool operator ==(EmailAddress x, EmailAddress y)
		{
			// Two invalid addresses both have a null canonical form and therefore compare equal.
			return ReferenceEquals(x, y) || (!(x is null) && !(y is null) && x.Canonical == y.Canonical);
		}

		public override bool Equals(object obj)
		{
			return obj is EmailAddress emailObj && this == emailObj;
		}

		public bool Equals(string other)
		{
			return Canonical == ToCanonical(other);
		}

		public override int GetHashCode()
		{
			return Canonical?.GetHashCode() ?? 0;
		}

		public override string ToString()
		{
			return Canonical;
		}

		private static string CanonicalLowercaseEmailAddress(string email)
		{
			if (string.IsNullOrWhiteSpace(email))
			{
				return null;
			}

			try
			{
				// Splitting at the last '@' keeps any earlier '@' inside the local part.
				var at = email.LastIndexOf('@');

				if (at < 0)
				{
					return null;
				}

				var user = email.Substring(0, at);
				var host = email.Substring(at + 1);

				// we need to account for wrong encoded local domains.
				// also ascii dns does only allow lowercase letters
				// also the cannonical way is xn-- instead of XN--
				host = _idn.GetAscii(host).ToLowerInvariant();
				// Turning the ASCII form back into Unicode means the punycode and the Unicode
				// spellings of one domain yield the same canonical host.
				host = _idn.GetUnicode(host);

				// now we have to double check if the host is valid
				if (Uri.CheckHostName(host) == UriHostNameType.Unknown)
				{
					return null;
				}

				return user.ToLowerInvariant() + "@" + host;
			}
			catch
			{
				return null;
			}
		}
	}
}
