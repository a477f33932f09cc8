/*
 * Holds a message expiration method with optional time unit and value.
 */
using Melvimex.Messages;

namespace Melvimex.Internal.Models
{
  public class MelvimexExpirationUserProperty
  {
    public ExpirationMethod ExpirationMethod { get; set; }
    public TimeConstructType? TimeConstruct { get; set; }
    public double? TimeValue { get; set; }
  }
}
