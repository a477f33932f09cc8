using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Extensions.Options;
using Melvimex.Configuration;
using Melvimex.Communication.Api.Resources.Accounts;
using Melvimex.Communication.Api.Resources.Authentication;
using Melvimex.Communication.Api.Resources.Contacts;
using Melvimex.Communication.Api.Resources.AuditLogs;
using Melvimex.Communication.Api.Resources.RechtspraakBarCheck;
using Melvimex.Communication.Api.Resources.Branding;
using Melvimex.Communication.Api.Resources.BusinessRules;
using Melvimex.Communication.Api.Resources.ConnectedServices;
using Melvimex.Communication.Api.Resources.ConversationStarters;
using Melvimex.Communication.Api.Resources.Conversations;
using Melvimex.Communication.Api.Resources.Delegations;
using Melvimex.Communication.Api.Resources.Discovery;
using Melvimex.Communication.Api.Resources.Domains;
using Melvimex.Communication.Api.Resources.Drafts;
using Melvimex.Communication.Api.Resources.ExternalServiceKey;
using Melvimex.Communication.Api.Resources.FilesOut;
using Melvimex.Communication.Api.Resources.Insights;
using Melvimex.Communication.Api.Resources.Functions;
using Melvimex.Communication.Api.Resources.Geo;
using Melvimex.Communication.Api.Resources.MailRelay;
using Melvimex.Communication.Api.Resources.Media;
using Melvimex.Communication.Api.Resources.Keys;
using Melvimex.Communication.Api.Resources.Labels;
using Melvimex.Communication.Api.Resources.Log;
using Melvimex.Communication.Api.Resources.Notifications;
using Melvimex.Communication.Api.Resources.Organization;
using Melvimex.Communication.Api.Resources.Profile;
using Melvimex.Communication.Api.Resources.ScheduledAbsences;
using Melvimex.Communication.Api.Resources.Sessions;
using Melvimex.Communication.Api.Resources.Settings;
using Melvimex.Communication.Api.Resources.SharesIn;
using Melvimex.Communication.Api.Resources.Signup;
using Melvimex.Communication.Api.Resources.Specials;
using Melvimex.Communication.Api.Resources.Sso;
using Melvimex.Communication.Api.Resources.Subscription;
using Melvimex.Communication.Api.Resources.Survey;
using Melvimex.Communication.Api.Resources.TrustedDevice;
using Melvimex.Communication.Api.Resources.Version;
using Melvimex.Communication.Api.Resources.Webhooks;
using Melvimex.Communication.Api.Resources.Website;
using Melvimex.Communication.Api.Resources.Ws;
using Melvimex.Communication.Api.Resources.Nest;
using Melvimex.Communication.Api.Resources.Serviceaccounts;

namespace Melvimex.Communication.Api
{
    /// <summary>
    /// ApiClient for Melvimex REST API
    /// </summary>
    public class ApiClient 
    {
        public const string BaseUri = "https://app.securemail.example/api";
        protected readonly HttpClient _client;
        private const string MelvimexHttpClientKey = "melvimex-api-client";
        private const string SignHttpClientKey = "sign-api-client";
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly SystemConfiguration _systemConfiguration;
        private readonly HttpClient _signClient;

        /// <summary>
        /// Gets the HTTP client configured to connect to the RestApi Endpoint
        /// </summary>
        internal HttpClient Client { get { return _client; } }

        /// <summary>
        /// OAuth bearer token, set this before calling api resource functions that require OAuth
        /// </summary>
        public string OAuthAccessToken { get; set; }

        /// <summary>
        /// Callback to create cancel tokens for all requests
        /// </summary>
        public Func<HttpRequestMessage, CancellationToken?> DefaultCancelTokenFactory { internal get; set; }

        /// <summary>
        /// Callback to be called when the service returns validation errors
        /// </summary>
        public Action<object> OnValidationError { get; set; }

        /// <summary>
        /// Specify "true" to configure all awaits with ConfigureAwait(true). By default all awaits are configured with ConfigureAwait(false)
        /// </summary>
        public bool ConfigAwait { get; set; }

        /// <summary>
        /// Version constant
        /// </summary>
        public string ApiVersion { get { return "1"; } }

        /// <summary>
        /// ApiClient constructor
        /// </summary>
        public ApiClient() : this(BaseUri)
        { }

        /// <summary>
        /// ApiClient constructor
        /// </summary>
        /// <param name="endpointUrl">Base URL</param>
        public ApiClient(string endpointUrl)
        {
            // The resource clients are built before the URL is checked. They only keep a reference
            // to this instance, so they are in place even if validation then throws.
            CreateApiClient();
            if (String.IsNullOrWhiteSpace(endpointUrl))
                throw new ArgumentException("You must specify the endpoint URL", "endpointUrl");

            if (endpointUrl.Contains("{"))
            {
                var Endpointregex = new Regex(@"\{([^\}]+)\}");
                var matches = Endpointregex.Matches(endpointUrl);
                List<string> parameters = new List<string>();
                foreach (Match match in matches)
                {
                    parameters.Add(match.Groups[1].Value);
                }
                throw new InvalidOperationException("Please replace parameter/s " + String.Join(", ", parameters) + " in the URL before passing it to the constructor ");
            }

            // Each ApiClient built this way creates and owns its own HttpClient.
            _client = new HttpClient();
            _client.BaseAddress = new Uri(endpointUrl.TrimEnd('/') + "/");
        }

        /// <summary>
        /// ApiClient constructor, accepts an HttpClient instance for cases where it needs to be closely managed
        /// </summary>
        /// <param name="httpClient"></param>
        public ApiClient(HttpClient httpClient)
        {
            CreateApiClient();
            // Resource calls send relative paths such as "ws", which only resolve against a
            // BaseAddress. The caller keeps ownership of the passed HttpClient.
            if (httpClient.BaseAddress == null)
                throw new InvalidOperationException("You must set the BaseAddress property of the HttpClient instance");

            _client = httpClient;
        }

        /// <summary>
        /// Creates the resource clients
        /// </summary>
        protected virtual void CreateApiClient()
        {
            this.Accounts = new AccountsResourceType(this);
            Authentication = new AuthenticationResourceType(this);
            AuditLogs = new AuditLogsResourceType(this);
            RechtspraakBarCheck = new RechtspraakBarCheckResourceType(this);
            Branding = new BrandingResourceType(this);
            BusinessRules = new BusinessRulesResourceType(this);
            ConnectedServices = new ConnectedServicesResourceType(this);
            Contacts = new ContactsResourceType(this);
            ConversationStarters = new ConversationStartersResourceType(this);
            Conversations = new ConversationsResourceType(this);
            Delegations = new DelegationsResourceType(this);
            Discovery = new DiscoveryResourceType(this);
            Domains = new DomainsResourceType(this);
            Drafts = new DraftsResourceType(this);
            ExternalServiceKey = new ExternalServiceKeyResourceType(this);
            FilesOut = new FilesOutResourceType(this);
            Functions = new FunctionsResourceType(this);
            Geo = new GeoResourceType(this);
            Insights = new InsightsResourceType(this);
            MailRelay = new MailRelayResourceType(this);
            Media = new MediaResourceType(this);
            Keys = new KeysResourceType(this);
            Labels = new LabelsResourceType(this);
            Log = new LogResourceType(this);
            Notifications = new NotificationsResourceType(this);
            Organization = new OrganizationResourceType(this);
            Profile = new ProfileResourceType(this);
            ScheduledAbsences = new ScheduledAbsencesResourceType(this);
            Sessions = new SessionsResourceType(this);
            Settings = new SettingsResourceType(this);
            SharesIn = new SharesInResourceType(this);
            Signup = new SignupResourceType(this);
            Specials = new SpecialsResourceType(this);
            Sso = new SsoResourceType(this);
            Subscription = new SubscriptionResourceType(this);
            Survey = new SurveyResourceType(this);
            TrustedDevice = new TrustedDeviceResourceType(this);
            Version = new VersionResourceType(this);
            Webhooks = new WebhooksResourceType(this);
            Website = new WebsiteResourceType(this);
            Ws = new WsResourceType(this);
            Nest = new NestResourceType(this);
            Serviceaccounts = new ServiceaccountsResourceType(this);
        }

        /// <summary>
        /// Gets an instance of the accounts resource client
        /// </summary>
        public AccountsResourceType Accounts
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the authentication resource client
        /// </summary>
        public AuthenticationResourceType Authentication
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the auditlogs resource client
        /// </summary>
        public AuditLogsResourceType AuditLogs
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the rechtspraakbarcheck resource client
        /// </summary>
        public RechtspraakBarCheckResourceType RechtspraakBarCheck
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the branding resource client
        /// </summary>
        public BrandingResourceType Branding
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the businessrules resource client
        /// </summary>
        public BusinessRulesResourceType BusinessRules
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the connectedservices resource client
        /// </summary>
        public ConnectedServicesResourceType ConnectedServices
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the contacts resource client
        /// </summary>
        public ContactsResourceType Contacts
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the conversationstarters resource client
        /// </summary>
        public ConversationStartersResourceType ConversationStarters
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the conversations resource client
        /// </summary>
        public ConversationsResourceType Conversations
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the delegations resource client
        /// </summary>
        public DelegationsResourceType Delegations
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the discovery resource client
        /// </summary>
        public DiscoveryResourceType Discovery
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the domains resource client
        /// </summary>
        public DomainsResourceType Domains
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the drafts resource client
        /// </summary>
        public DraftsResourceType Drafts
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the externalservicekey resource client
        /// </summary>
        public ExternalServiceKeyResourceType ExternalServiceKey
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the filesout resource client
        /// </summary>
        public FilesOutResourceType FilesOut
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the functions resource client
        /// </summary>
        public FunctionsResourceType Functions
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the geo resource client
        /// </summary>
        public GeoResourceType Geo
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the insights resource client
        /// </summary>
        public InsightsResourceType Insights
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the mailrelay resource client
        /// </summary>
        public MailRelayResourceType MailRelay
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the media resource client
        /// </summary>
        public MediaResourceType Media
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the keys resource client
        /// </summary>
        public KeysResourceType Keys
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the labels resource client
        /// </summary>
        public LabelsResourceType Labels
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the log resource client
        /// </summary>
        public LogResourceType Log
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the notifications resource client
        /// </summary>
        public NotificationsResourceType Notifications
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the organization resource client
        /// </summary>
        public OrganizationResourceType Organization
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the profile resource client
        /// </summary>
        public ProfileResourceType Profile
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the scheduledabsences resource client
        /// </summary>
        public ScheduledAbsencesResourceType ScheduledAbsences
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the sessions resource client
        /// </summary>
        public SessionsResourceType Sessions
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the settings resource client
        /// </summary>
        public SettingsResourceType Settings
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the sharesin resource client
        /// </summary>
        public SharesInResourceType SharesIn
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the signup resource client
        /// </summary>
        public SignupResourceType Signup
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the specials resource client
        /// </summary>
        public SpecialsResourceType Specials
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the sso resource client
        /// </summary>
        public SsoResourceType Sso
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the subscription resource client
        /// </summary>
        public SubscriptionResourceType Subscription
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the survey resource client
        /// </summary>
        public SurveyResourceType Survey
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the trusteddevice resource client
        /// </summary>
        public TrustedDeviceResourceType TrustedDevice
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the version resource client
        /// </summary>
        public VersionResourceType Version
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the webhooks resource client
        /// </summary>
        public WebhooksResourceType Webhooks
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the website resource client
        /// </summary>
        public WebsiteResourceType Website
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the ws resource client
        /// </summary>
        public WsResourceType Ws
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the nest resource client
        /// </summary>
        public NestResourceType Nest
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of the serviceaccounts resource client
        /// </summary>
        public ServiceaccountsResourceType Serviceaccounts
        {
            get;
            private set;
        }

        /// <summary>
        /// Turns a value into its wire text. Enum members marked with EnumMemberAttribute give that
        /// attribute's Value, any other value gives ToString(), and null stays null.
        /// </summary>
        internal static string GetAsString(object obj)
        {
            if (obj != null)
            {
                // For an enum value, the member's name is used to find its field and read the
                // attribute from it.
                if (obj is Enum)
                {
                    Type type = obj.GetType();
                    System.Reflection.FieldInfo fieldInfo = type.GetField(obj.ToString());

                    var attributes = (System.Runtime.Serialization.EnumMemberAttribute[])
                        fieldInfo.GetCustomAttributes(typeof(System.Runtime.Serialization.EnumMemberAttribute), false);

                    // A member without the attribute falls through to its plain name.
                    if (attributes.Length > 0)
                        return attributes[0].Value;
                }
                return obj.ToString();
            }
            return null;
        }
		// ========================================
		// Constructor for Dependency Injection
		// ========================================
		
		/// <summary>
		/// ApiClient constructor using IHttpClientFactory for proper HttpClient lifecycle management
		/// and IOptionsMonitor for runtime configuration updates
		/// </summary>
		/// <param name="httpClientFactory">Factory for creating HttpClient instances with proper lifecycle management</param>
		/// <param name="systemConfiguration">System configuration with runtime update support</param>
		public ApiClient(IHttpClientFactory httpClientFactory, IOptionsMonitor<SystemConfiguration> systemConfiguration)
		{
			// The factory is kept so both named clients come from it and use the handler setup
			// registered under their keys.
			_httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
			// Only the value current at construction is read. Later configuration changes do not
			// alter the base addresses of this instance.
			_systemConfiguration = systemConfiguration?.CurrentValue ?? throw new ArgumentNullException(nameof(systemConfiguration));
			
			// Order matters: the HttpClients must exist before the resource clients are created
			// and before fallback connectivity is applied to them.
			try
			{
				// Create HttpClients using IHttpClientFactory (manages lifecycle properly)
				_client = CreateMelvimexHttpClient();
				_signClient = CreateSignHttpClient();
				
				// Initialize resource types with the managed HttpClients
				CreateApiClient();
				// Sign is only populated by this constructor. The other constructors leave Sign
				// and SignClient null.
				CreateSignApiClient();
				
				// Enable fallback host connectivity if configured
				EnableFallbackHost();
			}
			catch (Exception ex)
			{
				// Log the initialization failure
				Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>()
					?.LogException(ex, Melvimex.Common.Types.ELogLevel.Fatal);
				
				// If any step fails, clients that were already created are disposed before the
				// wrapped exception is thrown.
				_client?.Dispose();
				_signClient?.Dispose();
				throw new InvalidOperationException($"Failed to initialize ApiClient: {ex.Message}", ex);
			}
		}
		
		/// <summary>
		/// Set language for API requests
		/// </summary>
		/// <param name="culture">Culture info</param>
		public void SetLanguage(System.Globalization.CultureInfo culture)
		{
			// SetLanguage and SetUserAgent change DefaultRequestHeaders, so they affect every
			// later request on the shared clients.
			if (_client == null)
			{
				throw new InvalidOperationException("ApiClient is not properly initialized. The HTTP client is null.");
			}
			
			// Removing first makes repeated calls replace the language instead of adding another
			// value. For example, "nl-NL" sends "nl".
			_client.DefaultRequestHeaders.Remove("Accept-Language");
			_client.DefaultRequestHeaders.Add("Accept-Language", culture.TwoLetterISOLanguageName);
			
			// The sign client exists only when the factory constructor was used.
			if (_signClient != null)
			{
				_signClient.DefaultRequestHeaders.Remove("Accept-Language");
				_signClient.DefaultRequestHeaders.Add("Accept-Language", culture.TwoLetterISOLanguageName);
			}
		}
		
		/// <summary>
		/// Set user agent for API requests
		/// </summary>
		/// <param name="agent">User agent string</param>
		public void SetUserAgent(string agent)
		{
			if (_client == null)
			{
				throw new InvalidOperationException("ApiClient is not properly initialized. The HTTP client is null.");
			}
			
			// No Remove is done here, so each call adds another User-Agent value.
			_client.DefaultRequestHeaders.Add("User-Agent", agent);
			_signClient?.DefaultRequestHeaders.Add("User-Agent", agent);
		}
		
		// ========================================
		// Private factory methods for URI composition
		// ========================================
		
		/// <summary>
		/// Creates melvimex API HttpClient with runtime URI composition
		/// </summary>
		/// <returns>Configured HttpClient for melvimex API</returns>
		private HttpClient CreateMelvimexHttpClient()
		{
			var client = _httpClientFactory.CreateClient(MelvimexHttpClientKey);
			var melvimexApiUri = _systemConfiguration.MelvimexApi.TrimEnd('/') + "/";
			client.BaseAddress = new Uri(melvimexApiUri);
			return client;
		}
		
		/// <summary>
		/// Creates Sign API HttpClient with runtime URI composition
		/// </summary>
		/// <returns>Configured HttpClient for Sign API</returns>
		private HttpClient CreateSignHttpClient()
		{
			var client = _httpClientFactory.CreateClient(SignHttpClientKey);
			// The same one-trailing-slash rule applies to the sign base address.
			var signApiUri = _systemConfiguration.SignApi.TrimEnd('/') + "/";
			client.BaseAddress = new Uri(signApiUri);
			return client;
		}
		
		/// <summary>
		/// Enables host connectivity for fallback host when configured
		/// </summary>
		private void EnableFallbackHost()
		{
			// Only when the configuration enables it are both clients passed on to the
			// connectivity service.
			if (_systemConfiguration.EnableFallbackHost)
			{
				HttpClientHostConnectivityService.EnsureHostConnectivity(_client, _signClient);
			}
		}

		/// <summary>
		/// Gets an instance of the sign resource client
		/// </summary>
		public global::Melvimex.Communication.Sign.Resources.SignResourceType Sign
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the configured HttpClient for Sign API
		/// </summary>
		internal HttpClient SignClient { get { return _signClient; } }

		/// <summary>
		/// Creates the sign resource client
		/// </summary>
		private void CreateSignApiClient()
		{
			this.Sign = new global::Melvimex.Communication.Sign.Resources.SignResourceType(this);
		}
	}
}
