/*
 * Acts as the entry point for the organization resource: it builds one object for each
 * sub-resource and sends GET and PATCH requests for the organization itself. One ApiClient is
 * given to the constructor and reaches every child unchanged, so the token, HttpClient,
 * cancellation factory and validation callback are shared. Get and Patch follow the same order.
 * They build a relative request, require a bearer token, add the caller's headers, attach and
 * optionally validate a body, pick a cancellation token, send, then wrap the raw reply. Neither
 * method inspects the status or parses the body; GetResponse.Content does that parsing later.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization
{
    using AdminRoles;
    using Apikeys;
    using ConversationStarters;
    using DomainOwnership;
    using DomainEmail;
    using EmailFooters;
    using ExemptedDomains;
    using ExternalServiceKey;
    using Gateways;
    using Logo;
    using MessageExpirationPolicy;
    using NetworkRangeRestriction;
    using PreNotification;
    using Remove;
    using SmtpCredentials;
    using Sso;
    using TrustedDomains;
    using VerificationMethods;
    using VerificationSuggestions;
    using GuestPortal;
    using EmailAsDefaultVerification;
    
	public class OrganizationResourceType
	{
		private readonly ApiClient proxy;
		
		/// <summary>
		/// Each property name matches its namespace, so the type is written as Namespace.TypeName.
		/// Without that qualification the property name would shadow the namespace inside this
		/// class.
		/// </summary>
		public OrganizationalUnitUuid.OrganizationalUnitUuidResourceType OrganizationalUnitUuid { get; private set; }
        public AdminRoles.AdminRolesResourceType AdminRoles { get; private set; }
        public Apikeys.ApikeysResourceType Apikeys { get; private set; }
        public ConversationStarters.ConversationStartersResourceType ConversationStarters { get; private set; }
        public DomainOwnership.DomainOwnershipResourceType DomainOwnership { get; private set; }
        public DomainEmail.DomainEmailResourceType DomainEmail { get; private set; }
        public EmailFooters.EmailFootersResourceType EmailFooters { get; private set; }
        public ExemptedDomains.ExemptedDomainsResourceType ExemptedDomains { get; private set; }
        public ExternalServiceKey.ExternalServiceKeyResourceType ExternalServiceKey { get; private set; }
        public Gateways.GatewaysResourceType Gateways { get; private set; }
        public Logo.LogoResourceType Logo { get; private set; }
        public MessageExpirationPolicy.MessageExpirationPolicyResourceType MessageExpirationPolicy { get; private set; }
        public NetworkRangeRestriction.NetworkRangeRestrictionResourceType NetworkRangeRestriction { get; private set; }
        public PreNotification.PreNotificationResourceType PreNotification { get; private set; }
        public Remove.RemoveResourceType Remove { get; private set; }
        public SmtpCredentials.SmtpCredentialsResourceType SmtpCredentials { get; private set; }
        public Sso.SsoResourceType Sso { get; private set; }
        public TrustedDomains.TrustedDomainsResourceType TrustedDomains { get; private set; }
        public VerificationMethods.VerificationMethodsResourceType VerificationMethods { get; private set; }
        public VerificationSuggestions.VerificationSuggestionsResourceType VerificationSuggestions { get; private set; }
        public GuestPortal.GuestPortalResourceType GuestPortal { get; private set; }
        public EmailAsDefaultVerification.EmailAsDefaultVerificationResourceType EmailAsDefaultVerification { get; private set; }
        

		/// <summary>
		/// All children are created eagerly here and receive the same proxy instance. Setting
		/// OAuthAccessToken on that client later is therefore seen by every child. The setters are
		/// private, so the tree is fixed after construction.
		/// </summary>
		internal OrganizationResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.OrganizationalUnitUuid = new OrganizationalUnitUuid.OrganizationalUnitUuidResourceType(proxy);
            this.AdminRoles = new AdminRoles.AdminRolesResourceType(proxy);
            this.Apikeys = new Apikeys.ApikeysResourceType(proxy);
            this.ConversationStarters = new ConversationStarters.ConversationStartersResourceType(proxy);
            this.DomainOwnership = new DomainOwnership.DomainOwnershipResourceType(proxy);
            this.DomainEmail = new DomainEmail.DomainEmailResourceType(proxy);
            this.EmailFooters = new EmailFooters.EmailFootersResourceType(proxy);
            this.ExemptedDomains = new ExemptedDomains.ExemptedDomainsResourceType(proxy);
            this.ExternalServiceKey = new ExternalServiceKey.ExternalServiceKeyResourceType(proxy);
            this.Gateways = new Gateways.GatewaysResourceType(proxy);
            this.Logo = new Logo.LogoResourceType(proxy);
            this.MessageExpirationPolicy = new MessageExpirationPolicy.MessageExpirationPolicyResourceType(proxy);
            this.NetworkRangeRestriction = new NetworkRangeRestriction.NetworkRangeRestrictionResourceType(proxy);
            this.PreNotification = new PreNotification.PreNotificationResourceType(proxy);
            this.Remove = new Remove.RemoveResourceType(proxy);
            this.SmtpCredentials = new SmtpCredentials.SmtpCredentialsResourceType(proxy);
            this.Sso = new Sso.SsoResourceType(proxy);
            this.TrustedDomains = new TrustedDomains.TrustedDomainsResourceType(proxy);
            this.VerificationMethods = new VerificationMethods.VerificationMethodsResourceType(proxy);
            this.VerificationSuggestions = new VerificationSuggestions.VerificationSuggestionsResourceType(proxy);
            this.GuestPortal = new GuestPortal.GuestPortalResourceType(proxy);
            this.EmailAsDefaultVerification = new EmailAsDefaultVerification.EmailAsDefaultVerificationResourceType(proxy);
		}
	
	    /// <summary>
	    /// The base path for this resource. The child paths shown in this document all start with
	    /// "organization/".
	    /// </summary>
	    public string Url
        {
            get 
            {
                return "organization"; 
            }
        }
    
                        /// <summary>
        /// GET - [v2] Get organization settings.
        /// Retrieve the settings for the organization.
        /// </summary>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // The path is relative. HttpClient resolves it against proxy.Client's BaseAddress, and
            // without a base address SendAsync throws.
            string uri = "organization";
            var request = new HttpRequestMessage(new HttpMethod("GET"), uri);

            // The token is read on every call, so a token refreshed on the shared client is picked
            // up. If it is null or empty, the method throws before any network traffic happens.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

                                    // Caller headers are added after Authorization. Adding a
                                    // second Authorization header appends another value instead of
                                    // replacing the first. Content header names such as
                                    // Content-Type are rejected by Headers.Add on a request.
                                    if (additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

              

            // An explicit caller token always wins. The factory is consulted only when no token
            // was passed, and it receives the fully built request so it can, for example, choose a
            // timeout by method or path.
            if (!cancellationToken.HasValue)
            {
                if (proxy.DefaultCancelTokenFactory != null)
                {
                    cancellationToken = proxy.DefaultCancelTokenFactory(request);
                }
            }

            // The ConfigAwait setting is client-wide and decides whether continuation resumes on
            // the captured context. SendAsync does not throw for 4xx or 5xx statuses; those come
            // back as a normal response.
            var response = cancellationToken.HasValue
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // RawContent keeps the response body unread when the default ResponseContentRead
            // option buffered it, or as a live stream under ResponseHeadersRead, so
            // GetResponse.Content can parse it later.
            var result = new GetResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };
            
            return result;

    	}

                        /// <summary>
        /// PATCH - [v2] Update organization.
        /// Update organization with the provided values.
        /// </summary>
        public virtual async Task<PatchResponse> Patch(PatchRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // The same relative path as Get; the HTTP method is the only difference.
            string uri = "organization";
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), uri);

            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

                                    if (additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

                // Validation runs only when an OnValidationError handler is set, and a failure
                // calls that handler but still sends the request unless the handler throws. With a
                // handler set, a null contentBody fails here with a NullReferenceException.
                if (proxy.OnValidationError != null && !contentBody.Validate()) 
                {
                    proxy.OnValidationError(contentBody);
                }
            // ObjectContent serializes contentBody to JSON when the request is sent, not here.
            // Changes made to the object before SendAsync starts therefore still reach the wire.
            request.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody, new JsonMediaTypeFormatter());

              

            // This step comes after the body is attached, so the factory sees the complete
            // request, content included.
            if (!cancellationToken.HasValue)
            {
                if (proxy.DefaultCancelTokenFactory != null)
                {
                    cancellationToken = proxy.DefaultCancelTokenFactory(request);
                }
            }

            var response = cancellationToken.HasValue
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // The reply is wrapped without any status check. A caller decides success from
            // StatusCode.
            var result = new PatchResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };
            
            return result;

    	}

    }
    
}
