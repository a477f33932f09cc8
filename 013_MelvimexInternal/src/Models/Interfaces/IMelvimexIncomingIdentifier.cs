/*
 * Identifies a received message by entry id, receive date and subject, with equality between
 * identifiers.
 */
using System;

namespace Melvimex.Internal.Models.Interfaces
{
  public interface IMelvimexIncomingIdentifier : IEquatable<IMelvimexIncomingIdentifier>
  {
    string EntryId { get; set; }
    string ReceiveDate { get; set; }
    string Subject { get; set; }

    int GetHashCode();

    string ToString();
  }
}
