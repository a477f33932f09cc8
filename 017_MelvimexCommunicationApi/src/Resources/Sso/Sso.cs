/*
 * Client-side wrapper for the SAML single sign-on endpoint. SsoResourceType hangs a
 * SamlResourceType off the shared ApiClient, and SamlResourceType in turn builds child resources
 * for key adoption, consumer and metadata. SamlResourceType.Get builds a GET to sso/saml with an
 * optional email_address query and sends it through proxy.Client with no Authorization header. It
 * wraps the status, body and headers in a GetResponse. The body stays unparsed until
 * GetResponse.Content is read, and only a 200 OK reply is deserialized into GetOKContent, whose
 * Validate applies the static per-field validators.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Sso
{

    namespace Saml
    {
        
        public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
        {
            
            /// <summary>
            /// The validators are static, so one instance serves every deserialized object, and
            /// replacing one changes validation for all of them.
            /// </summary>
            public static ValidatorBase ForceRedirect_Validator = new ValidatorBase(false);
            
            [JsonPropertyAttribute("forceRedirect")]
            public bool ForceRedirect { get; set; }
            
            public static ValidatorString RedirectUrl_Validator = new ValidatorString(null, null, null, true);
            
            [JsonPropertyAttribute("redirectUrl")]
            public string RedirectUrl { get; set; }
            
            /// <summary>
            /// Returns true only when both fields pass. Because &amp;&amp; short-circuits,
            /// RedirectUrl is not checked once ForceRedirect has failed.
            /// </summary>
            public bool Validate()
            {
                return (ForceRedirect_Validator.Validate(ForceRedirect) && RedirectUrl_Validator.Validate(RedirectUrl));
            }
        }
        
        public class GetResponse : Melvimex.Communication.Api.Base.Response
        {
            private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
            
            /// <summary>
            /// Parses lazily. The first read after a 200 OK deserializes the body and caches it.
            /// Any other status yields null, and since null is never cached, the status is checked
            /// again on each read.
            /// </summary>
            public override Melvimex.Communication.Api.Base.ResponseContent Content
            {
                get
                {
                    if ((_typedContent != null))
                    {
                        return _typedContent;
                    }
                    System.Net.HttpStatusCode status = StatusCode;
                    if ((status == System.Net.HttpStatusCode.OK))
                    {
                        // GetAwaiter().GetResult() runs the async read synchronously, so reading
                        // this property can block on the network when the request was sent with
                        // ResponseHeadersRead.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    return _typedContent;
                }
            }
            
            /// <summary>
            /// Null whenever the status was not OK, because Content returns null in that case.
            /// </summary>
            public virtual GetOKContent ContentOK
            {
                get
                {
                    return (Content as GetOKContent);
                }
            }
        }

        public class SamlResourceType
        {
            public AdoptSamlKey.AdoptSamlKeyResourceType AdoptSamlKey { get; }

            public Consumer.ConsumerResourceType Consumer { get; }

            public Meta.MetaResourceType Meta { get; }
            
            private readonly ApiClient proxy;
            
            /// <summary>
            /// Each child resource receives the same ApiClient, so they share its HttpClient,
            /// ConfigAwait setting and cancellation-token factory.
            /// </summary>
            internal SamlResourceType(ApiClient proxy)
            {
                this.proxy = proxy;
                this.AdoptSamlKey = new AdoptSamlKey.AdoptSamlKeyResourceType(proxy);
                this.Consumer = new Consumer.ConsumerResourceType(proxy);
                this.Meta = new Meta.MetaResourceType(proxy);
            }

            /// <summary>Gets the URL of this endpoint</summary>
            public string Url
            {
                get
                {
                    return "sso/saml";
                }
            }

            /// <summary>
            /// Returns a GetResponse for every HTTP status, because the status is not checked here.
            /// Only failures raised by SendAsync itself, such as cancellation or network errors,
            /// surface as exceptions.
            /// </summary>
            public virtual async System.Threading.Tasks.Task<GetResponse> Get(string emailAddress, System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
            {
                string uriPath = "sso/saml";
                string query = string.Empty;
                query += string.IsNullOrWhiteSpace((emailAddress == null) ? null : ApiClient.GetAsString(emailAddress)) ? "" : (query.Any() ? "&" : "") + "email_address=" + HttpUtility.UrlEncode(ApiClient.GetAsString(emailAddress));
                uriPath += query.Any() ? "?" + query : "";
                // The path is relative, so it is resolved against the BaseAddress of proxy.Client
                // when the request is sent.
                System.Net.Http.HttpRequestMessage requestMsg = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), uriPath);
                if ((additionalHeaders != null))
                {
                    foreach (KeyValuePair<string, string> header in additionalHeaders)
                    {
                        // These are request headers, so adding a content header such as
                        // Content-Type, or a malformed name, throws before anything is sent.
                        requestMsg.Headers.Add(header.Key, header.Value);
                    }
                }
                // A caller-supplied token always wins. Otherwise the factory, if one is set, is
                // given the built request so it can derive a token per call. With neither, the
                // request is sent with no cancellation token.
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
                // The content is handed over unread, so GetResponse.Content can parse it later on
                // demand.
                return new GetResponse() {
                    StatusCode = response.StatusCode, 
                    RawContent = response.Content, 
                    RawHeaders = response.Headers, 
                    ReasonPhrase = response.ReasonPhrase
                };
            }
        }
    }

    public class SsoResourceType
    {
        public Saml.SamlResourceType Saml { get; }
        
        private readonly ApiClient proxy;
        
        internal SsoResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Saml = new Saml.SamlResourceType(proxy);
        }

        /// <summary>Gets the URL of this endpoint</summary>
        public string Url
        {
            get
            {
                return "sso";
            }
        }
    }
}
