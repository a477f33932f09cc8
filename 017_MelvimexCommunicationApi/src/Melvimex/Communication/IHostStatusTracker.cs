/*
 * Contract for tracking a status per host name, with error, failure and success recording.
 */
using System.Collections.Generic;


namespace Melvimex.Communication
{
    public interface IHostStatusTracker
    {
        IReadOnlyDictionary<string, HostStatus> HostStatuses { get; }
        void RecordError(string host);
        void RecordFailure(string host);
        void RecordSuccess(string host);
    }
}
