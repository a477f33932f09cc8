/*
 * Middleware applied to HTTP request results that blocks the API when the current version is
 * listed as unsupported. It asks the version support service about the current version. If the
 * check failed or the version is supported, the result passes through unchanged; otherwise the API
 * service is disabled and the response is marked 503 Service Unavailable.
 */
using System.Net;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Middleware.Contracts;
using Melvimex.Core.Http.Model;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Internal.Support.Service.Contracts;

namespace Melvimex.Internal.Support.Middleware
{
    public class VersionSupportMiddleware : IHttpMiddleware
    {
        private readonly IVersionSupportService _versionSupportService;
        private readonly IApiService _apiService;

        public VersionSupportMiddleware(
            IVersionSupportService versionSupportService,
            IApiService apiService)
        {
            _versionSupportService = versionSupportService;
            _apiService = apiService;
        }

        public async Task<RequestResult<T>> Apply<T>(RequestResult<T> requestResult, RequestClaim<T> requestClaim)
            where T : Response
        {
            var versionCheckResult = await _versionSupportService.CheckCurrentVersion();
            // CheckCurrentVersion can return null when the check fails; the request is let through then.
            if (versionCheckResult == null)
            {
                return requestResult;
            }
            var validationResult = versionCheckResult.ValidationResult;
            if (validationResult.IsVersionSupported)
            {
                return requestResult;
            }

            _apiService.Disable();
            // The same result object is returned with only its status code replaced, so later
            // handling sees ServiceUnavailable instead of the server's status.
            requestResult.Response.StatusCode = HttpStatusCode.ServiceUnavailable;
            return requestResult;
        }
    }
}
