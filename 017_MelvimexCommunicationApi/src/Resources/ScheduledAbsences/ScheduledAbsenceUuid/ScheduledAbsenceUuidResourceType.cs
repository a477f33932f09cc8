using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Threading;
using System.Net;

namespace Melvimex.Communication.Api.Resources.ScheduledAbsences.ScheduledAbsenceUuid
{
    /// <summary>
    /// Wraps the single scheduled-absence endpoint. Every method fills the uuid into the template,
    /// adds the bearer token and any extra headers, then sends through the shared ApiClient.
    /// </summary>
    public class ScheduledAbsenceUuidResourceType
    {
        private readonly ApiClient proxy;
        internal ScheduledAbsenceUuidResourceType(ApiClient proxy) { this.proxy = proxy; }

        /// <summary>
        /// Template only. Each method builds its own copy of this string, so a change here does not
        /// reach the requests.
        /// </summary>
        public String Url => "scheduled_absences/{scheduled_absence_uuid}";

        
        
        
        
        
        
        
        
        
                /// <summary>
                /// Reads one scheduled absence. The raw content is handed back unread, and parsing
                /// happens later in GetResponse.Content.
                /// </summary>
                public virtual async Task<GetResponse> Get
                    (string /* uuid */ scheduledAbsenceUuid
                    , CancellationToken? cancellationToken = null // Nullable so default value doesnt have to be a compile time constant expression, since a dynamic default factory method is required and the default value of CancellationToken is a compile time constant
        , HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead
        , System.Collections.Generic.Dictionary<string, string> additionalHeaders = null
        )
                {
                    var url = "scheduled_absences/{scheduled_absence_uuid}";
                    // A null, empty or whitespace-only uuid is rejected before any request is
                    // built. Without this check the path would become "scheduled_absences/" and
                    // the request would target the collection.
                    if((string.IsNullOrWhiteSpace(scheduledAbsenceUuid?.ToString())))
                    throw new System.ArgumentException("Uri parameter scheduledAbsenceUuid cannot be null or empty!");
        
                    // The uuid is inserted as given, with no escaping. A value holding "/" or "?"
                    // changes the path or the query.
                    url = url.Replace("{scheduled_absence_uuid}", scheduledAbsenceUuid.ToString());
            
                    // The url is relative, so it only resolves if proxy.Client has a BaseAddress.
                    // Otherwise HttpClient throws when sending.
                    var requestMessage = new HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
        
                    // If OAuth is configured and the api method is secured with OAuth, we set the OAuth credentials
                                if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                                {
                                    requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
                                }
                                else
                                {
                                    // A missing token fails fast here, before validation or
                                    // sending, so the request never reaches the server without
                                    // credentials.
                                    throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
                                }
                    if (additionalHeaders != null)
                    {
                        foreach (var header in additionalHeaders)
                        {
                            // Headers.Add throws if a key is already present, as "Authorization"
                            // is by now. It also throws for content headers such as Content-Type,
                            // which do not belong on request headers.
                            requestMessage.Headers.Add(header.Key, header.Value);
                        }
                    }

                    // Apply CT factory if required
                    if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                    {
                        // The factory runs only when the caller passed no token, and it receives
                        // the finished request so it can choose a timeout per request. If it
                        // returns null, the request is sent with no token.
                        cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
                    }

                    // ConfigAwait comes from the client. False avoids resuming on the caller's
                    // context, which helps avoid deadlocks when callers block on the result.
                    var response = (cancellationToken != null) ? await proxy.Client.SendAsync(requestMessage, completionOption, /* return unwrapped response and use the configured Api context to ensure we are not continuing on a specific SynchronizationContext */ cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
                                   await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
    
                    // Non-success status codes do not throw. Callers must check StatusCode, and
                    // the response and its content are not disposed here.
                    return new GetResponse {
                        StatusCode = response.StatusCode
                        , RawContent = response.Content
                        , RawHeaders = response.Headers
                        , ReasonPhrase = response.ReasonPhrase
                    };
                }
        
        
        
        
        
        
        
        
        
                /// <summary>
                /// Creates or replaces the absence at this uuid. contentBody must not be null,
                /// because Validate is called on it whenever OnValidationError is set.
                /// </summary>
                public virtual async Task<PutResponse> Put
                    (string /* uuid */ scheduledAbsenceUuid
                    , PutRequestParameter /* PUT request parameter definition */ contentBody // Always explicitly required
                    , CancellationToken? cancellationToken = null // Nullable so default value doesnt have to be a compile time constant expression, since a dynamic default factory method is required and the default value of CancellationToken is a compile time constant
        , HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead
        , System.Collections.Generic.Dictionary<string, string> additionalHeaders = null
        )
                {
                    var url = "scheduled_absences/{scheduled_absence_uuid}";
                    if((string.IsNullOrWhiteSpace(scheduledAbsenceUuid?.ToString())))
                    throw new System.ArgumentException("Uri parameter scheduledAbsenceUuid cannot be null or empty!");
        
                    url = url.Replace("{scheduled_absence_uuid}", scheduledAbsenceUuid.ToString());
            
                    var requestMessage = new HttpRequestMessage(new System.Net.Http.HttpMethod("PUT"), url);
        
                    // If OAuth is configured and the api method is secured with OAuth, we set the OAuth credentials
                                if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                                {
                                    requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
                                }
                                else
                                {
                                    throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
                                }
                    if (additionalHeaders != null)
                    {
                        foreach (var header in additionalHeaders)
                        {
                            requestMessage.Headers.Add(header.Key, header.Value);
                        }
                    }
        
                    // Serializing and assigning the request body
                    if(proxy.OnValidationError != null && !contentBody.Validate()) {
                        proxy.OnValidationError.Invoke(contentBody);
                    }
                    
                    // The body is serialized as JSON with a fresh formatter on every call, so
                    // formatter settings on the client do not apply here.
                    requestMessage.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

                    // Apply CT factory if required
                    if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                    {
                        // The factory runs after Content is set, so it sees the full request, body
                        // included.
                        cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
                    }

                    var response = (cancellationToken != null) ? await proxy.Client.SendAsync(requestMessage, completionOption, /* return unwrapped response and use the configured Api context to ensure we are not continuing on a specific SynchronizationContext */ cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
                                   await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
    
                    return new PutResponse {
                        StatusCode = response.StatusCode
                        , RawContent = response.Content
                        , RawHeaders = response.Headers
                        , ReasonPhrase = response.ReasonPhrase
                    };
                }
        
        
        
        
        
        
        
        
        
                /// <summary>
                /// Deletes the absence at this uuid. Unlike Put, no body is sent.
                /// </summary>
                public virtual async Task<DeleteResponse> Delete
                    (string /* uuid */ scheduledAbsenceUuid
                    , CancellationToken? cancellationToken = null // Nullable so default value doesnt have to be a compile time constant expression, since a dynamic default factory method is required and the default value of CancellationToken is a compile time constant
        , HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead
        , System.Collections.Generic.Dictionary<string, string> additionalHeaders = null
        )
                {
                    var url = "scheduled_absences/{scheduled_absence_uuid}";
                    // Same guard as in Get. A blank uuid must never reach the path, or the call
                    // would address the whole collection.
                    if((string.IsNullOrWhiteSpace(scheduledAbsenceUuid?.ToString())))
                    throw new System.ArgumentException("Uri parameter scheduledAbsenceUuid cannot be null or empty!");
        
                    url = url.Replace("{scheduled_absence_uuid}", scheduledAbsenceUuid.ToString());
            
                    var requestMessage = new HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), url);
        
                    // If OAuth is configured and the api method is secured with OAuth, we set the OAuth credentials
                                if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                                {
                                    requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
                                }
                                else
                                {
                                    throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
                                }
                    if (additionalHeaders != null)
                    {
                        foreach (var header in additionalHeaders)
                        {
                            requestMessage.Headers.Add(header.Key, header.Value);
                        }
                    }

                    // Apply CT factory if required
                    if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
                    {
                        cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
                    }

                    var response = (cancellationToken != null) ? await proxy.Client.SendAsync(requestMessage, completionOption, /* return unwrapped response and use the configured Api context to ensure we are not continuing on a specific SynchronizationContext */ cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
                                   await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
    
                    return new DeleteResponse {
                        StatusCode = response.StatusCode
                        , RawContent = response.Content
                        , RawHeaders = response.Headers
                        , ReasonPhrase = response.ReasonPhrase
                    };
                }
            }
}
