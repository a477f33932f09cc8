/*
 * Identifies a received item by receive date, subject and entry id. Equality operators, both
 * Equals overloads and the hash all use these three strings and no other state.
 */
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
    public class MelvimexIncomingIdentifier : IMelvimexIncomingIdentifier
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

        /// <summary>
        /// Copies the three values from any implementation, which gives a concrete instance that
        /// the interface Equals overload can cast.
        /// </summary>
        public MelvimexIncomingIdentifier(IMelvimexIncomingIdentifier copy)
        {
            ReceiveDate = copy.ReceiveDate;
            Subject = copy.Subject;
            EntryId = copy.EntryId;
        }

        #region operators

        public static bool operator !=(MelvimexIncomingIdentifier x, MelvimexIncomingIdentifier y)
        {
            return !(x == y);
        }

        public static bool operator ==(MelvimexIncomingIdentifier x, MelvimexIncomingIdentifier y)
        {
            // Covers the case where both sides are null, which then compare equal; exactly one
            // null side compares unequal.
            if (ReferenceEquals(x, y))
                return true;

            return !ReferenceEquals(x, null) && !ReferenceEquals(y, null) && x.ReceiveDate == y.ReceiveDate && x.Subject == y.Subject && x.EntryId == y.EntryId;
        }

        #endregion

        public override bool Equals(object obj)
        {
            // Objects of any other type, and null, compare unequal without throwing.
            return obj is MelvimexIncomingIdentifier && this == (MelvimexIncomingIdentifier)obj;
        }

        /// <summary>
        /// other must be null or a MelvimexIncomingIdentifier; any other implementation makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public bool Equals(IMelvimexIncomingIdentifier other)
        {
            return this == (MelvimexIncomingIdentifier)other;
        }

        public override int GetHashCode()
        {
            // XOR of the three string hashes with null counted as 0, so equal identifiers always
            // hash alike.
            return (ReceiveDate?.GetHashCode() ?? 0) ^ (Subject?.GetHashCode() ?? 0) ^ (EntryId?.GetHashCode() ?? 0);
        }
        public override string ToString()
        {
            return $"ReceiveDate: {ReceiveDate ?? "<null>"}, Subject: {Subject ?? "<null>"}, EntryId: {EntryId ?? "<null>"}";
        }
    }
}
