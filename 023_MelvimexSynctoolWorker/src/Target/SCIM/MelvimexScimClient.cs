/*
 * Wraps an HttpClient aimed at the service's SCIM v2 path and sends every DELETE, GET, PATCH, POST
 * and PUT through WhileNotRateLimited. That method spaces requests, waits out any Retry-After
 * deadline that ParseRetryAfter records in the shared _retryAfter field, resends on HTTP 429 up to
 * ten times, and turns thrown exceptions into a 503 response. The JSON helpers serialize a model's
 * ToJson() result once and pass a content factory down, so each retry sends new content. Instances
 * come only from Create, which sets the base address, headers and bearer key and returns null if
 * that setup throws.
 */
using Microsoft.SystemForCrossDomainIdentityManagement;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Proxy;

namespace Melvimex.Synctool.Worker.Target.SCIM
{
    internal class MelvimexScimClient : IMelvimexScimClient, IDisposable
    {
        #region Private Constructors

        private MelvimexScimClient(HttpClient client, ISyncLogger logger)
        {
            _client = client;
            _logger = logger;
        }

        #endregion Private Constructors

        #region Public Methods

        public static MelvimexScimClient Create(Settings.Current.ApiSettings settings, string userAgentString, Settings.Current.ProxySettings proxySettings, ISyncLogger logger)
        {
            var result = ConnectionUtils.GetProxyableHttpClient(proxySettings);
            try
            {
                // Relative resolution: an ApiURI ending in a slash keeps its last path segment and
                // gets scim/v2/ appended, while one without a trailing slash has that segment
                // replaced; the trailing slash on scim/v2/ likewise lets relative request URIs
                // append rather than replace.
                result.BaseAddress = new Uri(new Uri(settings.ApiURI), "scim/v2/");

                result.DefaultRequestHeaders.Add("User-Agent", userAgentString);
                // Cleared first so the SCIM media type is the only Accept value sent.
                result.DefaultRequestHeaders.Accept.Clear();
                result.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(SCIM_MEDIA_TYPE));
                result.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", settings.ApiKey);

                return new MelvimexScimClient(result, logger);
            }
            catch (Exception ex)
            {
                // For example, a malformed ApiURI makes the Uri constructor throw; the partly
                // configured HttpClient is disposed here and callers receive null.
                logger.LogError("Problem creating Melvimex SCIM HTTP client", ex, ESyncLogLevel.Error);
                result.Dispose();
                return null;
            }
        }



        public async Task<HttpResponseMessage> DeleteAsync(string requestUri)
        {
            return await WhileNotRateLimited(async () => await _client.DeleteAsync(requestUri));
        }

        /// <summary>
        /// After disposal _client is null, so a later request fails inside WhileNotRateLimited and
        /// comes back as the 503 response built there.
        /// </summary>
        public void Dispose()
        {
            _client.Dispose();
            _client = null;
        }

        public async Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            return await WhileNotRateLimited(async () => await _client.GetAsync(requestUri));
        }

        /// <summary>
        /// Sends json with a PATCH operation
        /// </summary>
        public async Task<HttpResponseMessage> PatchAsJsonAsync<TModel>(string requestUrl, TModel model) where TModel : IJsonSerializable
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Serialized once; the lambda below only wraps the same string in a new StringContent
            // for each attempt.
            var json = serializer.Serialize(model.ToJson());
            return await PatchAsync(requestUrl, () => new StringContent(json, Encoding.UTF8, SCIM_MEDIA_TYPE));
        }

        public async Task<HttpResponseMessage> PatchAsync(string requestUri, Func<HttpContent> content)
        {
            return await WhileNotRateLimited(async () =>
            {
                // The message is built inside the retried lambda because an HttpRequestMessage
                // cannot be sent twice, so each retry needs a new one.
                HttpRequestMessage message = new HttpRequestMessage(new HttpMethod("PATCH"), requestUri);
                message.Content = content.Invoke();
                return await _client.SendAsync(message);
            });
        }

        /// <summary>
        /// Sends json with a POST operation
        /// </summary>
        public async Task<HttpResponseMessage> PostAsJsonAsync<TModel>(string requestUrl, TModel model) where TModel : IJsonSerializable
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            var json = serializer.Serialize(model.ToJson());
            return await PostAsync(requestUrl, () => new StringContent(json, Encoding.UTF8, SCIM_MEDIA_TYPE));
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, Func<HttpContent> content)
        {
            // content is invoked per attempt, so a resend after 429 gets new HttpContent rather
            // than the instance already sent.
            return await WhileNotRateLimited(async () => await _client.PostAsync(requestUri, content.Invoke()));
        }

        /// <summary>
        /// Sends json with a PUT operation
        /// </summary>
        public async Task<HttpResponseMessage> PutAsJsonAsync<TModel>(string requestUrl, TModel model) where TModel : IJsonSerializable
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            var json = serializer.Serialize(model.ToJson());
            return await PutAsync(requestUrl, () => new StringContent(json, Encoding.UTF8, SCIM_MEDIA_TYPE));
        }

        public async Task<HttpResponseMessage> PutAsync(string requestUri, Func<HttpContent> content)
        {
            return await WhileNotRateLimited(async () => await _client.PutAsync(requestUri, content.Invoke()));
        }

        #endregion Public Methods

        #region Private Properties

        /// <summary>
        /// Time still to wait before the next send: the gap to _retryAfter when that lies in the
        /// future, otherwise zero. Example: a deadline 3 s ahead gives about 3 s; once it passes,
        /// or while it is still MinValue, the result is zero.
        /// </summary>
        private TimeSpan CanConsume
        {
            get
            {
                lock (_syncObject)
                {
                    if (_retryAfter != DateTimeOffset.MinValue)
                    {
                        var remainingSeconds = _retryAfter - DateTimeOffset.Now;
                        if (remainingSeconds.TotalSeconds > 0)
                        {
                            return remainingSeconds;
                        }
                    }
                }
                return TimeSpan.Zero;
            }
        }

        #endregion Private Properties

        #region Private Methods

        /// <summary>
        /// Reads Retry-After as whole seconds or as a date and only ever moves the shared
        /// _retryAfter deadline forward.
        /// </summary>
        private void ParseRetryAfter(HttpResponseMessage response)
        {
            var retry = 0;
            if (response.Headers.Contains("Retry-After"))
            {
                try
                {
                    // Only the first header value is used; a date becomes the seconds from now
                    // until that date, and any other form counts as 0.
                    retry = response.Headers
                     .GetValues("Retry-After")
                     .Select(v =>
                     {
                         if (Regex.IsMatch(v.Trim(), @"^[0-9]+"))
                         {
                             return int.Parse(v);
                         }
                         DateTimeOffset target;
                         if (DateTimeOffset.TryParse(v, out target))
                         {
                             return (int)(target - DateTimeOffset.Now).TotalSeconds;
                         }
                         return 0;
                     }).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    // A parse failure leaves retry at 0 and is logged only at Trace level.
                    _logger.LogError("Failed getting Retry-After header", ex, ESyncLogLevel.Trace);
                }
                // Caps the wait: a header of 120 yields a deadline 60 s out.
                retry = Math.Min(retry, 60);
            }
            // A 429 without a usable Retry-After still waits 1 s before the next attempt.
            if (retry == 0 && response.StatusCode == TooManyRequests)
            {
                retry = 1;
            }
            if (retry > 0)
            {
                lock (_syncObject)
                {
                    // Keeps the later deadline, so a short wait from one response never cuts short
                    // a longer one set by a concurrent request. Example: existing deadline now+30
                    // s and new now+5 s leaves now+30 s.
                    var ra = _retryAfter;
                    var rb = DateTimeOffset.Now + TimeSpan.FromSeconds(retry);
                    _retryAfter = rb > ra ? rb : ra;
                }
            }
        }

        /// <summary>
        /// The action is invoked again on every retry, so it must create its request and content
        /// each time it runs.
        /// </summary>
        private async Task<HttpResponseMessage> WhileNotRateLimited(Func<Task<HttpResponseMessage>> httpRequestAction)
        {
            try
            {
                const int minSpacing = 250; // Wait at least some ms before submitting a new request

                // Within 250 ms of the previous send this waits a full 250 ms, not only the
                // remaining part.
                if (_lastRequestSent != DateTime.MinValue && DateTime.Now.Subtract(_lastRequestSent) <= TimeSpan.FromMilliseconds(minSpacing))
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(minSpacing));
                }

                HttpResponseMessage response = null;
                var counter = 0;
                var maxTry = 10; // Request is only retried this many times
                // Stops on the first non-429 response or after ten sends; time spent waiting on
                // CanConsume does not count as a try, and after ten 429s the last 429 is returned.
                while (counter < maxTry && (response == null || response.StatusCode == TooManyRequests))
                {
                    // Example: a 429 with Retry-After 2 sets a deadline 2 s out; the next pass
                    // reads about 2 s here, delays, then resends as try two.
                    var consume = CanConsume;
                    if (consume <= TimeSpan.Zero)
                    {
                        counter += 1;
                        response = await httpRequestAction();
                        // Set after the response arrives, so spacing is measured from the end of
                        // the previous request.
                        _lastRequestSent = DateTime.Now;
                        ParseRetryAfter(response);
                        continue;
                    }
                    // After the delay the loop reads CanConsume again, since another request may
                    // have pushed the deadline further.
                    await Task.Delay(consume);
                }

                return response;
            }
            catch (Exception ex)
            {
                // Exceptions are reported as a 503 response carrying the message in ReasonPhrase,
                // so callers see a response rather than an exception.
                _logger.LogError("SCIM request failed", ex, ESyncLogLevel.Error);
                var response = new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
                response.ReasonPhrase = "Exception: " + ex.Message.Replace("\n", "");
                return response;
            }

        }

        #endregion Private Methods

        private const string SCIM_MEDIA_TYPE = "application/scim+json";

        private const HttpStatusCode TooManyRequests = (HttpStatusCode)429;

        #region Private Fields
        private readonly object _syncObject = new object();
        private readonly ISyncLogger _logger;
        private HttpClient _client;
        /// <summary>
        /// _lastRequestSent uses local DateTime for spacing, while _retryAfter is the
        /// DateTimeOffset deadline read and written under _syncObject; MinValue means none set.
        /// </summary>
        private DateTime _lastRequestSent = DateTime.MinValue;
        private DateTimeOffset _retryAfter = DateTimeOffset.MinValue;
        #endregion Private Fields
    }
}
