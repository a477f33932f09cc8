/*
 * Fetches the session behind an access token and turns the server's absolute refresh expiry into a
 * time remaining, measured against the injected clock. Each failure surfaces as a
 * SessionRetrievalException with reason Unauthorized or Unknown.
 */
using System.Net;
using System.Threading.Tasks;
using Melvimex.Communication;
using Melvimex.Communication.Api.Resources.Sessions.Current;
using Melvimex.Core.Authentication.Exception;
using Melvimex.Core.Authentication.Model;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Time.Service.Contracts;
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Service
{
    public class SessionService : ISessionService
    {
        private readonly IApiService _apiService;
        private readonly IClockService _clockService;

        public SessionService(IApiService apiService, IClockService clockService)
        {
            _apiService = apiService;
            _clockService = clockService;
        }

        public async Task<Session> GetCurrent(Token accessToken)
        {
            try
            {
                GetResponse result = await _apiService.Request(apiClient => apiClient.Sessions.Current.Get(), accessToken).ConfigureAwait(false);
                Session session;

                // A 401 is checked first and reported as Unauthorized. Any other status without OK
                // content is Unknown.
                if (result.StatusCode != HttpStatusCode.Unauthorized)
                {
                    if (result.HasOKContent())
                    {
                        // ExpiresIn is the expiry minus the clock's current UTC time, so an expiry
                        // of 12:00 with now at 11:30 gives 30 minutes. An expiry that has already
                        // passed gives a negative span.
                        session = new Session()
                        {
                            IsCurrent = result.ContentOK.IsCurrent,
                            MfaRequired = result.ContentOK.MfaRequired,
                            ExpiresIn = result.ContentOK.RefreshExpiry.Subtract(_clockService.UtcNow())
                        };
                    }
                    else
                    {
                        throw new SessionRetrievalException(reason: SessionRetrievalErrorReason.Unknown);
                    }
                }
                else
                {
                    throw new SessionRetrievalException(reason: SessionRetrievalErrorReason.Unauthorized);
                }

                return session;
            }
            catch (System.InvalidOperationException)
            {
                // An InvalidOperationException raised during the request or while reading the
                // reply is also reported as Unauthorized.
                throw new SessionRetrievalException(reason: SessionRetrievalErrorReason.Unauthorized);
            }
        }
    }
}
