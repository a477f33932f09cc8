using System;
using System.Linq;
using Melvimex.Extensions;
namespace Melvimex.Mail
{
    /// <summary>
    /// Container for email address
    /// </summary>
    public class EmailAddress
    {
        /// <summary>
        /// Gets the canonicalturn representation of the emailaddress e.g. no namealias
        /// </summary>
        public string Canonical { get; }

        /// <summary>
        /// returns the domain of the canonical email address e.g example.com for "user@example.com"
        /// </summary>
        public string Domain => Canonical?.Split('@').Last();

        /// <summary>
        /// Gets whether the email address is valid.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(Canonical);

        /// <summary>
        /// Gets the original value of the email address.
        /// </summary>
        public string Original { get; }

        /// <summary>
        /// Constructorn for email address
        /// </summary>
        /// <param name="emailAddress">raw input string</param>
        public EmailAddress(string emailAddress)
        {
            this.Original = emailAddress;
            this.Canonical = emailAddress.Canonicalize();
        }

        /// <summary>
        /// Creates an instance of email address object
        /// </summary>
        /// <param name="emailAddress">email address as a string</param>
        /// <returns>email address object</returns>
        public static EmailAddress CreateValid(string emailAddress)
        {
            var returnValue = new EmailAddress(emailAddress);
            // Returns null rather than an invalid instance, so callers must check for null.
            return returnValue.IsValid ? returnValue : null;
        }

        /// <summary>
        /// Compares two email addresses. Deals with usernames vs emailaddresses and "name &lt;mailaddredd>" constructs
        /// </summary>
        /// <returns>true if the canonical equivalents are the same; ignores name aliasing</returns>
        public static bool IsEqual(string emailA, string emailB)
        {
            // Both arguments must be non-null because ToLower is called on them directly; the
            // results are then compared with the case-insensitive == below.
            return new EmailAddress(emailA.ToLower()) == new EmailAddress(emailB.ToLower());
        }
        public static bool operator !=(EmailAddress x, EmailAddress y)
        {
            return !(x == y);
        }

        public static bool operator ==(EmailAddress x, EmailAddress y)
        {
            // ReferenceEquals is used instead of == so the null checks do not call this operator
            // again. Two nulls are equal, one null never equals an instance, and Canonical is
            // compared ignoring case.
            return ReferenceEquals(x, y) || (!ReferenceEquals(x, null) && !ReferenceEquals(y, null) && string.Equals(x?.Canonical, y?.Canonical, StringComparison.OrdinalIgnoreCase));
        }

        public override bool Equals(object obj)
        {
            return obj is EmailAddress other && this == other;
        }

        public bool Equals(string other)
        {
            return string.Equals(Canonical, other.Canonicalize(), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return Canonical?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            // Returns the raw input, not Canonical, so the result is not masked.
            return Original;
        }

        /// <summary>
        /// Creates a debug string for the email address, the visible part of the mail address
        /// and domain etc are visisble a.s.o is masked with *. This is mostly for logging purposes.
        /// </summary>
        /// <param name="visibleLength">number of visible char before @ (max)</param>
        public string ToDebugString(int visibleLength = 3)
        {
            // A null value or one without '@' is returned as is, without masking.
            if (String.IsNullOrEmpty(Canonical) ||
                !Canonical.Contains("@"))
            {
                return Canonical;
            }

            try
            {
                int skip = Canonical.IndexOf('@');

                // With no local part or nothing after '@' there is nothing to mask, so the value
                // is returned unchanged.
                if (skip <= 0 || skip == Canonical.Length - 1)
                {
                    return this.Canonical;
                }
                string addressBegin = this.Canonical.Substring(0, skip);
                string addressEnd = this.Canonical.Substring(skip);

                visibleLength = Math.Min(visibleLength, addressBegin.Length);

                // Defining indivual lengths for clairty
                int debugBeginCount = Math.Min(visibleLength, addressBegin.Length);
                // The number of stars is the local-part length minus twice visibleLength, never
                // below zero. For example, "johndoe" with 3 gives "joh" plus one star.
                int debugSpaceLen = Math.Min(visibleLength, addressBegin.Length - debugBeginCount);
                string debugSpace = new string('*', addressBegin.Length - debugBeginCount - debugSpaceLen);
                int dotPos = addressEnd.LastIndexOf('.');
                // Keeps the three characters before the last dot plus the rest.
                // "@mail.example.com" becomes "ple.com". With no dot, the whole part from '@' is
                // kept.
                string debugEmail = addressEnd.Substring(Math.Max(0, dotPos - 3));

                var result = addressBegin.Substring(0, debugBeginCount) + debugSpace + debugEmail;

                return result;
            }
            catch (Exception)
            {
                // A negative visibleLength makes Substring throw, which ends up here.
                return "<no mail>";
            }
        }
    }
}
