/*
 * Canonicalize splits an address at its last '@'. It normalizes the domain through IDN, from ASCII
 * form back to Unicode, and lowercases the whole result, local part included. It returns null for
 * blank input, a missing '@', or a domain IDN rejects, such as the empty domain in "a@".
 * CanonicalEmailEqual compares two canonical forms.
 */
using System;
using System.Globalization;

namespace Melvimex.Mail
{
    public static class EmailAddressExtensions
    {
        private static readonly IdnMapping _idn = new IdnMapping();

        public static string Canonicalize(this string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return null;
            }

            try
            {
                // Splitting at the last '@' keeps a quoted local part that contains '@' whole.
                int atIndex = email.LastIndexOf('@');
                if (atIndex < 0)
                {
                    return null;
                }

                string localPart = email.Substring(0, atIndex);
                string domain = email.Substring(atIndex + 1);

                // Going to ASCII and back means a punycode domain and its Unicode spelling
                // canonicalize to the same text.
                string ascii = _idn.GetAscii(domain).ToLower();
                string unicode = _idn.GetUnicode(ascii);
                return $"{localPart}@{unicode}".ToLower();
            }
            catch
            {
                return null;
            }
        }

        public static bool CanonicalEmailEqual(this string email1, string email2)
        {
            return email1.Canonicalize() == email2.Canonicalize();
        }
    }
}
