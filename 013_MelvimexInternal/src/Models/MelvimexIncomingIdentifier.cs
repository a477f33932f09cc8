/*
 * Identifies an incoming item by three strings: receive date, subject and entry id. Two
 * identifiers are equal when all three match by ordinal, case-sensitive comparison, and two nulls
 * count as equal. The hash combines the same three values, so equal identifiers hash alike.
 */
using System;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
    public class MelvimexIncomingIdentifier : IMelvimexIncomingIdentifier, IEquatable<IMelvimexIncomingIdentifier>
    {
        public string EntryId { get; set; }
        public string ReceiveDate { get; set; }
        public string Subject { get; set; }

        public MelvimexIncomingIdentifier()

        {
        }

        public MelvimexIncomingIdentifier(string receiveDate, string subject, string entryId)
        {
            ReceiveDate = receiveDate;
            Subject = subject;
            EntryId = entryId;
        }

        public MelvimexIncomingIdentifier(IMelvimexIncomingIdentifier copy)
        {
            ReceiveDate = copy.ReceiveDate;
            Subject = copy.Subject;
            EntryId = copy.EntryId;
        }

        public static bool operator !=(MelvimexIncomingIdentifier x, MelvimexIncomingIdentifier y)
        {
            return !(x == y);
        }

        /// <summary>
        /// The same reference, including two nulls, is equal; a single null is not; otherwise all
        /// three fields must match.
        /// </summary>
        public static bool operator ==(MelvimexIncomingIdentifier x, MelvimexIncomingIdentifier y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            return string.Equals(x.ReceiveDate, y.ReceiveDate) && string.Equals(x.Subject, y.Subject) && string.Equals(x.EntryId, y.EntryId);
        }

        public override bool Equals(object obj)
        {
            // Another implementation of the interface is never equal here, even with the same
            // values.
            return obj is MelvimexIncomingIdentifier && this == (MelvimexIncomingIdentifier)obj;
        }

        public bool Equals(IMelvimexIncomingIdentifier other)
        {
            // other must be a MelvimexIncomingIdentifier or null; any other implementation makes
            // the cast throw.
            return this == (MelvimexIncomingIdentifier)other;
        }

        /// <summary>
        /// XOR of the three hashes, with null contributing 0, e.g. all-null fields hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return (ReceiveDate?.GetHashCode() ?? 0) ^ (Subject?.GetHashCode() ?? 0) ^ (EntryId?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return "ReceiveDate: " + (ReceiveDate ?? "<null>") + ", Subject: " + (Subject ?? "<null>") + ", EntryId: " + (EntryId ?? "<null>");
        }
    }
}
