/*
 * Holds the default message-expiration policy and defines equality over it. The Equals override
 * compares all three properties. The overload compares only the method and the duration against
 * raw values, building the duration through ETimeConstructHelper.GetTimeConstruct first and
 * ignoring AutomaticScheduledExpiration. GetHashCode XORs the hashes of the three properties.
 */
using Melvimex.Core.Time.Model;
using Melvimex.Messages;

namespace Melvimex.Core.Organization.Model;

public class AdminPolicyStructure
{
    public bool AutomaticScheduledExpiration { get; set; }

    public ExpirationMethod DefaultAction { get; set; }

    public TimeConstruct DefaultDuration { get; set; }

    public override bool Equals(object obj)
    {
        if (obj is AdminPolicyStructure _policy)
        {
            return AutomaticScheduledExpiration == _policy.AutomaticScheduledExpiration
                   && DefaultAction == _policy.DefaultAction
                   && DefaultDuration == _policy.DefaultDuration;
        }

        return false;
    }

    public bool Equals(ExpirationMethod? expirationMethod, double? timValue, TimeConstructType? timeConstruct)
    {
        // The lifted comparison means a null expirationMethod never equals DefaultAction.
        return DefaultAction == expirationMethod
               && DefaultDuration == ETimeConstructHelper.GetTimeConstruct(timValue, timeConstruct);
    }

    public override int GetHashCode()
    {
        return AutomaticScheduledExpiration.GetHashCode()
               ^ DefaultAction.GetHashCode()
               ^ DefaultDuration.GetHashCode();
    }
}
