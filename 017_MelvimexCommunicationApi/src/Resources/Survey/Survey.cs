/*
 * Client-side wrapper for the survey share endpoint. SurveyResourceType builds
 * SurveyByEnumResourceType, which builds ShareByUuidResourceType, and each passes along the same
 * ApiClient. ShareByUuidResourceType's Get and Delete fill the enum name and share id into
 * "survey/{survey_enum}/{share_uuid}". They reject a blank share id, require an OAuth token, and
 * then send through proxy.Client. Both return response types with no typed content, so callers
 * work from the status, headers and raw body.
 */
using System.Collections.Generic;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api;

namespace Melvimex.Communication.Api.Resources.Survey
{
    namespace SurveyByEnum
    {
        namespace ShareByUuid
        {
        
            /// <summary>
            /// Carries only the base Response fields, and its body is left unparsed.
            /// </summary>
            public class DeleteResponse : Melvimex.Communication.Api.Base.Response
            {
            }
            
            /// <summary>
            /// Has no Content override, unlike the typed GET responses elsewhere, so the body is
            /// never deserialized here.
            /// </summary>
            public class GetResponse : Melvimex.Communication.Api.Base.Response
            {
            }
        
            public class ShareByUuidResourceType
            {
                
                private readonly ApiClient proxy;
                
                internal ShareByUuidResourceType(ApiClient proxy)
                {
                    this.proxy = proxy;
                }
        
                /// <summary>Gets the URL of this endpoint</summary>
                public string Url
                {
                    get
                    {
                        // Reports the template only. Get and Delete replace the placeholders in
                        // their own copies of this string.
                        return "survey/{survey_enum}/{share_uuid}";
                    }
                }
        
                /// <summary>
                /// Validation happens in a fixed order: the enum, then the share id, then the OAuth
                /// token. An argument error is therefore raised before the token is checked, and no
                /// request is built until all three pass.
                /// </summary>
                public virtual async System.Threading.Tasks.Task<GetResponse> Get(ESurveyEnum surveyEnum, string shareUuid, System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
                {
                    string uriPath = "survey/{survey_enum}/{share_uuid}";
                    if (string.IsNullOrWhiteSpace(surveyEnum.ToString()))
                    {
                        throw new System.ArgumentException("Uri parameter surveyEnum cannot be null or empty!");
                    }
                    // An enum's ToString gives its member name, or the underlying number for an
                    // undefined value. For a member named Foo and shareUuid "42", the path becomes
                    // "survey/Foo/42".
                    uriPath = uriPath.Replace("{survey_enum}", surveyEnum.ToString());
                    // A null, empty or whitespace-only share id throws ArgumentException. The null
                    // guard keeps ToString from being called on null.
                    if (string.IsNullOrWhiteSpace((shareUuid == null) ? null : shareUuid.ToString()))
                    {
                        throw new System.ArgumentException("Uri parameter shareUuid cannot be null or empty!");
                    }
                    // The share id is inserted as given, with no URL encoding, so any reserved
                    // characters in it end up in the path unchanged.
                    uriPath = uriPath.Replace("{share_uuid}", shareUuid.ToString());
                    System.Net.Http.HttpRequestMessage requestMsg = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), uriPath);
                    // A null or empty OAuthAccessToken throws InvalidOperationException before
                    // sending, so callers must set the token on the ApiClient first.
                    if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                    {
                        requestMsg.Headers.Add("Authorization", ("Bearer " + proxy.OAuthAccessToken));
                    }
                    else
                    {
                        throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToke" +
                                "n before calling this method)");
                    }
                    if ((additionalHeaders != null))
                    {
                        foreach (KeyValuePair<string, string> header in additionalHeaders)
                        {
                            requestMsg.Headers.Add(header.Key, header.Value);
                        }
                    }
                    // A caller's token takes precedence. Otherwise the ApiClient's factory, if
                    // present, supplies one based on the finished request.
                    if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(requestMsg);
                    HttpResponseMessage response;
                    if ((cancellationToken.HasValue))
                    {
                        response = await proxy.Client.SendAsync(requestMsg, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
                    }
                    else
                    {
                        response = await proxy.Client.SendAsync(requestMsg, completionOption).ConfigureAwait(proxy.ConfigAwait);
                    }
                    return new GetResponse() {
                        StatusCode = response.StatusCode, 
                        RawContent = response.Content, 
                        RawHeaders = response.Headers, 
                        ReasonPhrase = response.ReasonPhrase
                    };
                }

                /// <summary>
                /// Mirrors Get step for step with the DELETE verb. It has the same argument checks
                /// in the same order, the same token requirement, and returns the reply whatever
                /// its status.
                /// </summary>
                public virtual async System.Threading.Tasks.Task<DeleteResponse> Delete(ESurveyEnum surveyEnum, string shareUuid, System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
                {
                    string uriPath = "survey/{survey_enum}/{share_uuid}";
                    if (string.IsNullOrWhiteSpace(surveyEnum.ToString()))
                    {
                        throw new System.ArgumentException("Uri parameter surveyEnum cannot be null or empty!");
                    }
                    uriPath = uriPath.Replace("{survey_enum}", surveyEnum.ToString());
                    if (string.IsNullOrWhiteSpace((shareUuid == null) ? null : shareUuid.ToString()))
                    {
                        throw new System.ArgumentException("Uri parameter shareUuid cannot be null or empty!");
                    }
                    uriPath = uriPath.Replace("{share_uuid}", shareUuid.ToString());
                    // No body is attached to the DELETE, so only the path identifies what to
                    // remove.
                    System.Net.Http.HttpRequestMessage requestMsg = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), uriPath);
                    if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                    {
                        requestMsg.Headers.Add("Authorization", ("Bearer " + proxy.OAuthAccessToken));
                    }
                    else
                    {
                        throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToke" +
                                "n before calling this method)");
                    }
                    if ((additionalHeaders != null))
                    {
                        foreach (KeyValuePair<string, string> header in additionalHeaders)
                        {
                            requestMsg.Headers.Add(header.Key, header.Value);
                        }
                    }
                    if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(requestMsg);
                    HttpResponseMessage response;
                    if ((cancellationToken.HasValue))
                    {
                        response = await proxy.Client.SendAsync(requestMsg, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
                    }
                    else
                    {
                        response = await proxy.Client.SendAsync(requestMsg, completionOption).ConfigureAwait(proxy.ConfigAwait);
                    }
                    // Status, headers and the unread content are passed back, and callers must
                    // inspect StatusCode to learn whether the delete succeeded.
                    return new DeleteResponse() {
                        StatusCode = response.StatusCode, 
                        RawContent = response.Content, 
                        RawHeaders = response.Headers, 
                        ReasonPhrase = response.ReasonPhrase
                    };
                }
            }
        }

        /// <summary>
        /// Intermediate node with no request methods of its own. It only exposes ShareByUuid and a
        /// URL template.
        /// </summary>
        public class SurveyByEnumResourceType
        {
            public ShareByUuid.ShareByUuidResourceType ShareByUuid { get; }
            
            private readonly ApiClient proxy;
            
            internal SurveyByEnumResourceType(ApiClient proxy)
            {
                this.proxy = proxy;
                this.ShareByUuid = new ShareByUuid.ShareByUuidResourceType(proxy);
            }

            /// <summary>Gets the URL of this endpoint</summary>
            public string Url
            {
                get
                {
                    // Still holds the {survey_enum} placeholder, because only the child's methods
                    // fill it in.
                    return "survey/{survey_enum}";
                }
            }
        }
    }

    public class SurveyResourceType
    {
        public SurveyByEnum.SurveyByEnumResourceType SurveyByEnum { get; }
        
        private readonly ApiClient proxy;
        
        /// <summary>
        /// Building the root resource eagerly builds the whole chain down to ShareByUuid, all
        /// sharing one ApiClient.
        /// </summary>
        internal SurveyResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.SurveyByEnum = new SurveyByEnum.SurveyByEnumResourceType(proxy);
        }

        /// <summary>Gets the URL of this endpoint</summary>
        public string Url
        {
            get
            {
                return "survey";
            }
        }
    }
}
