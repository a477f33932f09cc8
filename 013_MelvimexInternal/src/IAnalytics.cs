using System.Collections.Generic;
using Melvimex.Accounts;
using Melvimex.Common.Types;

namespace Melvimex.Common.Types
{
    /// <summary>
    /// The analytics events the add-in reports.
    /// </summary>
    public enum EAnalyticsEvents
    {
        Startup,
        Timing,
        Sent
    }
}

namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// Reports an analytics event with its data, for the account it concerns.
    /// </summary>
    public interface IAnalytics
    {
        void LogEvent(EAnalyticsEvents analyticsEvent, Dictionary<string, object> data = null, INonPIAccount account = null);
    }
}
