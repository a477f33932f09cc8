using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Communication
{
    /// <summary>
    /// Keeps track of the latest status of each host.
    /// </summary>
    public class HostStatusTracker : IHostStatusTracker
    {
        /// <summary>
        /// Keys are compared case-sensitively, so hosts differing only in letter case get separate
        /// entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, HostStatus> _hostStatuses = new ConcurrentDictionary<string, HostStatus>();

        /// <summary>
        /// The latest known status per host.
        /// </summary>
        public IReadOnlyDictionary<string, HostStatus> HostStatuses => _hostStatuses;

        /// <summary>
        /// Records a successful response from the given host.
        /// </summary>
        /// <param name="host">The host name.</param>
        public void RecordSuccess(string host)
        {
            // HostStatus is a struct, so the update lambda changes its own copy and must return it
            // for the change to be stored. Only the field for this outcome changes; the other two
            // timestamps are kept. A null host makes AddOrUpdate throw ArgumentNullException.
            _hostStatuses.AddOrUpdate(host, new HostStatus { LastSuccess = DateTimeOffset.Now }, (_, oldValue) =>
            {
                oldValue.LastSuccess = DateTimeOffset.Now;
                return oldValue;
            });
        }

        /// <summary>
        /// Records an unsuccessful response from the given host.
        /// </summary>
        /// <param name="host">The host name.</param>
        public void RecordFailure(string host)
        {
            _hostStatuses.AddOrUpdate(host, new HostStatus { LastFailure = DateTimeOffset.Now }, (_, oldValue) =>
            {
                oldValue.LastFailure = DateTimeOffset.Now;
                return oldValue;
            });
        }

        /// <summary>
        /// Records an error while communicating with the given host.
        /// </summary>
        /// <param name="host">The host name.</param>
        public void RecordError(string host)
        {
            // Under contention the update lambda may run more than once, and the last write wins.
            _hostStatuses.AddOrUpdate(host, new HostStatus { LastError = DateTimeOffset.Now }, (_, oldValue) =>
            {
                oldValue.LastError = DateTimeOffset.Now;
                return oldValue;
            });
        }
    }

    /// <summary>
    /// Struct that tracks the latest status of a host.
    /// </summary>
    public struct HostStatus
    {
        /// <summary>
        /// The date and time of the latest successful host response.
        /// </summary>
        public DateTimeOffset? LastSuccess { get; set; }
        /// <summary>
        /// The date and time of the latest unsuccessful host status response.
        /// </summary>
        public DateTimeOffset? LastFailure { get; set; }
        /// <summary>
        /// The date and time of the last error.
        /// </summary>
        public DateTimeOffset? LastError { get; set; }
    }
}
