/*
 * Per-request state passed down the pipeline: run options, a service provider and a settable
 * response object.
 */
using System;

namespace Melvimex.Extensions.Hosting
{
    public class RequestContext
    {
        public RequestOptions Options { get; set; }
        public IServiceProvider RequestServices { get; set; }
        public object Response { get; set; }

        /// <summary>
        /// Set once when the object is created and read-only after that, so each context gets its
        /// own id.
        /// </summary>
        public Guid RequestId { get; } = Guid.NewGuid();

        public RequestContext(RequestOptions option, IServiceProvider requestServices)
        {
            Options = option;
            RequestServices = requestServices;
        }
    }

    public class RequestOptions
    {
        public bool RunOnUIThread { get; set; }
        public bool QueueUserWorkItem { get; set; }
    }
}
