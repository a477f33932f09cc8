/*
 * Forwards each HTTP request down the handler pipeline and records its outcome under the request
 * URI's host in the injected tracker: 2xx responses as successes, other status codes as failures,
 * and thrown exceptions, including cancellation, as errors.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication
{
    public class HostStatusTrackingHandler : DelegatingHandler
    {
        /// <summary>
        /// Constructor that takes a status tracker parameter.
        /// </summary>
        /// <param name="tracker"></param>
        public HostStatusTrackingHandler(IHostStatusTracker tracker)
        {
            Tracker = tracker;
        }

        private IHostStatusTracker Tracker { get; }

        /// <inheritdoc/>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                var response = await base.SendAsync(request, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    Tracker.RecordSuccess(request.RequestUri.Host);
                }
                else
                {
                    // A 404 or 500 still returns normally, so it is counted here rather than as an
                    // error.
                    Tracker.RecordFailure(request.RequestUri.Host);
                }
                return response;
            }
            catch (Exception)
            {
                Tracker.RecordError(request.RequestUri.Host);
                // Rethrows so callers still see the exception after it is recorded.
                throw;
            }
        }
    }
}
