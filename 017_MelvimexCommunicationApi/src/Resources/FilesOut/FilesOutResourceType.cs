/*
 * Creates outgoing files by POSTing a JSON description to the files_out path, and is the entry
 * point to per-file operations through FileByUuid. PostRequestParameter is the request body with
 * its own validators, and PostOKContent is the parsed 200 reply. PostResponse turns the raw reply
 * into that type on demand. Post authenticates with the client's bearer token and can report an
 * invalid body to a callback. It then serializes the body as JSON, sends it, and returns the
 * status and raw content without throwing on HTTP errors.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid;
using Melvimex.Communication.Api.Base;
using System.Net;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut
{
    /// <summary>
    /// Serialized with the JsonProperty names; with Inline null the body looks like
    /// {"fileType":"text/plain","name":"a.txt","size":12}.
    /// </summary>
    public class PostRequestParameter
    {
        [JsonProperty("fileType")]
        public string FileType { get; set; }
        [JsonProperty("inline", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Inline { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Stored as a double, so values past int range fit; Validate compares it against the limit
        /// below.
        /// </summary>
        [JsonProperty("size")]
        public double Size { get; set; }
        /// <summary>
        /// The pattern string given here matches text like 'text/plain': non-space characters, a
        /// slash, then more non-space characters.
        /// </summary>
        public static ValidatorString FileType_Validator = new ValidatorString(255, 3, @"\S+\/\S+", true);
        public static ValidatorBase Inline_Validator = new ValidatorBase(false);
        public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);
        /// <summary>
        /// This upper value is 1024 times the 5368709120 used for Size in PostOKContent.
        /// </summary>
        public static ValidatorNumber Size_Validator = new ValidatorNumber(null, 5497558138880, false, 1, false, true);
        /// <summary>
        /// Checks FileType, Name and Size in that order and returns false at the first failure.
        /// </summary>
        public bool Validate()
        {
            return FileType_Validator.Validate(FileType) && Name_Validator.Validate(Name) && Size_Validator.Validate(Size);
        }
        public PostRequestParameter()
        {
        }

    }
    /// <summary>
    /// Reply to a successful create, with the same members and validator settings as GetOKContent.
    /// </summary>
    public class PostOKContent : ResponseContent
    {
        [JsonProperty("downloadable")]
        public bool Downloadable { get; set; }
        [JsonProperty("downloadUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string DownloadUrl { get; set; }
        [JsonProperty("empty")]
        public bool Empty { get; set; }
        [JsonProperty("fileType")]
        public string FileType { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("inline", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Inline { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("size")]
        public double Size { get; set; }
        [JsonProperty("transformed", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Transformed { get; set; }
        public static ValidatorBase Downloadable_Validator = new ValidatorBase(true);
        public static ValidatorString DownloadUrl_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorBase Empty_Validator = new ValidatorBase(true);
        public static ValidatorString FileType_Validator = new ValidatorString(255, null, null, true);
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase Inline_Validator = new ValidatorBase(false);
        public static ValidatorString Name_Validator = new ValidatorString(255, null, null, true);
        public static ValidatorNumber Size_Validator = new ValidatorNumber(null, 5368709120, false, null, false, true);
        public static ValidatorBase Transformed_Validator = new ValidatorBase(false);
        public bool Validate()
        {
            return Downloadable_Validator.Validate(Downloadable) && Empty_Validator.Validate(Empty) && FileType_Validator.Validate(FileType) && Id_Validator.Validate(Id) && Name_Validator.Validate(Name) && Size_Validator.Validate(Size);
        }
        public PostOKContent()
        {
        }

    }
    public class PostResponse : Response
    {
        private Api.Base.ResponseContent _typedContent;
        /// <summary>
        /// Parses a 200 body into PostOKContent once and caches it; any other status gives null on
        /// every access.
        /// </summary>
        public override Api.Base.ResponseContent Content
        {
            
            get
            {
                if (this._typedContent != null) return _typedContent;
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        this._typedContent = base.RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return this._typedContent;
            }
        }
        public virtual PostOKContent ContentOK
        {
            // Null whenever the POST did not return 200.
            get { return this.Content as PostOKContent; }
        }
        public PostResponse()
        {
        }
    }
    /// <summary>
    /// Root of this resource tree: it builds FileByUuid, which builds Content and Multipart, all
    /// sharing one ApiClient.
    /// </summary>
    public class FilesOutResourceType
    {
        private readonly ApiClient proxy;
        /// <summary>
        /// Set once in the constructor; the private setter keeps callers from replacing it.
        /// </summary>
        public Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.FileByUuidResourceType FileByUuid { get; private set; }
        internal FilesOutResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.FileByUuid = new Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.FileByUuidResourceType(proxy);
        }

        public string Url
        {
            get { return "files_out"; }
        }

        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url_ = "files_out";
            // There are no path parameters, so the relative path is used as it stands.
            var httpRequestMessage_ = new HttpRequestMessage(new HttpMethod("POST"), url_);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                httpRequestMessage_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            HttpResponseMessage httpResponseMessage_;
            if (additionalHeaders != null) foreach (var header_ in additionalHeaders) httpRequestMessage_.Headers.Add(header_.Key, header_.Value);
            // Validation runs only when OnValidationError is set. An invalid body is reported to
            // that callback, but the request is still sent afterwards. In that case a null
            // contentBody would throw here.
            if (proxy.OnValidationError != null && !contentBody.Validate()) proxy.OnValidationError(contentBody);
            // JsonMediaTypeFormatter serializes the body at send time with the JsonProperty names,
            // dropping Inline when it is null.
            httpRequestMessage_.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
            // Placed after the body is attached, so a factory sees the complete request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage_); }
            if (cancellationToken.HasValue)
            {
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponseMessage_ = await proxy.Client.SendAsync(httpRequestMessage_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Error statuses are returned, not thrown; inspect StatusCode before reading
            // ContentOK.
            return new PostResponse { StatusCode = httpResponseMessage_.StatusCode, RawContent = httpResponseMessage_.Content, RawHeaders = httpResponseMessage_.Headers, ReasonPhrase = httpResponseMessage_.ReasonPhrase };
        }
    }
}
