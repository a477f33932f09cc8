using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

namespace Melvimex.Configuration
{
    /// <summary>
    /// An interface that represents the part of <see cref="SystemConfiguration"/> that's used inside of the Settings tab of Outlook
    /// </summary>
    public interface ISystemConfigurationInSettings
    {
        /// <summary>
        /// Gets or sets a value indicating the path to which the plugin caches account information.
        /// </summary>
        string AccountCacheLocation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if attachments are copied to the sent item before or after dispatching it to the API.
        /// </summary>
        bool AddAttachmentsToSentItemsDirectly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether accounts that support SSO are automatically upgraded to SSO.
        /// </summary>
        bool AutoEnableSsoAccounts { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if AnalyticsLibrary is toggling the event logging in Base64 encoding.
        /// </summary>
        bool Base64EncodeAnalyticsLogging { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the character difference used when validating changes.
        /// </summary>
        int CharacterDifferenceToValidate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plugin shows several extra debug settings.
        /// </summary>
        bool DebugSettings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the maximum number of connections in active status for each ServicePoint.
        /// </summary>
        int DefaultConnectionLimit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the API rate limiter is disabled.
        /// </summary>
        bool DisableApiRateLimiter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether tutorial videos should be displayed.
        /// </summary>
        bool DoNotShowTutorials { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether analytics events should be logged.
        /// </summary>
        bool EnableAnalyticsLogging { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether files are decrypted automatically.
        /// </summary>
        bool EnableAutomaticFileDecryption { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plugin should register present connected services.
        /// </summary>
        bool EnableConnectedServices { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether file logging is enabled.
        /// </summary>
        bool EnableFileLogging { get; set; }

        /// <summary>
        /// Gets a flag indicating whether Mail Assisted Submission is enabled.
        /// </summary>
        bool EnableMailAssistedSubmission { get; set; }

        /// <summary>
        /// Gets a value indicating whether multipart upload is enabled.
        /// </summary>
        bool EnableMultipartUpload { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a remote logging is enabled.
        /// </summary>
        bool EnableRemoteLogging { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether forwarding unsecurely should be allowed. When disabled mailing still happens using
        /// secure forward.
        /// </summary>
        bool EnableUnsecureForwarding { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a websocket events should be sent to Snowplow.
        /// </summary>
        bool EnableWebsocketLogging { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plugin zivverizes attachments when an email has been
        /// sent securely using Mail Assisted Submission (MAS).
        /// </summary>
        bool EnableMelvimexAttachmentsWithMailAssistedSubmission { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the maximum time interval (in ms) to wait before retrying a request after an 
        /// error in API that seems to be rate related.
        /// </summary>
        /// <remarks>Please note the http-method (POST/GET/DELETE) affects this value, meaning that this is a ROUGH 
        /// estimate of when the request will succeed, but not guaranteed. The maximum delay is bounded to this value.
        /// </remarks>
        int ErrorRateLimitMaxDelay { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the time interval (in ms) to use in the delay calculation of a rate limited request
        /// </summary>
        int ErrorRateLimitStepDelay { get; set; }

        /// <summary>
        /// Gets or sets a ; separated list of email addresses for which the Sent Items folder should not be automatically detected.
        /// </summary>
        string ExcludedAccountsForDefaultSentItemsFolderDetection { get; set; }

        /// <summary>
        /// Gets or sets the minimum log level for file logger. Log levels lower than this would not be logged by file logger.
        /// </summary>
        LogLevel FileLoggingLevel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plugin is run for the first time.
        /// </summary>
        bool FirstTime { get; set; }

        /// <summary>
        /// Gets email domains considered as highly confidential. A semicolon-separated string. Example: "first.example;second.example"
        /// </summary>
        string HighlyConfidentialDomains { get; set; }

        /// <summary>
        /// If the recipient's email domains is in the HighlyConfidentialDomains list, the plugin does not support
        /// (on logon and sending) sending to such recipient. To change message model and block sending or remove the blocking from recipients when changed. 
        /// </summary>
        bool HighlyConfidentialDomainsBlocksMelvimexSending { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the message send process should stop after a negative business rule validation result (true)
        /// or after all business rule validations are executed.
        /// </summary>
        bool InterruptUserSendFlowUponBRViolations { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to follow HTTPS protocol to send analytics events.
        /// </summary>
        bool IsHttpsAnalytics { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Internet Explorer process should be terminated when the
        /// background save to Drafts folder is finished.
        /// </summary>
        bool KillIExplorerProcess { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plugin should prefer less animation.
        /// (less frames, idle speed to prevent the hanging possibilities)
        /// </summary>
        bool LowAnimationFrameRate { get; set; }

        /// <summary>
        /// Gets or sets a ; separated list of mailboxes for which the plugin acts in "delegated" mode, due to Outbox631 
        /// (where folder delegation is not available). Supports glob.
        /// </summary>
        string MailboxesWithoutOutboxRights { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the maximum size of users attachments to attach to the original message.
        /// </summary>
        int MaxSizeForAttachmentsToAttachToMail { get; set; }

        /// <summary>
        /// Amount of file parts to upload in progress at the same time in multipart upload.
        /// </summary>
        int MultipartUploadConcurrency { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Melvimex TopBar is never hidden. Only relevant for desktop outlook.
        /// </summary>
        bool NeverHideTopBar { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the message is printed as PDF in case of downloading as PDF.
        /// </summary>
        bool PrintMessageAsPdf { get; set; }

        /// <summary>
        /// Gets or sets the minimum log level for remote logger. Log levels lower than this would not be logged by remote logger.
        /// </summary>
        LogLevel RemoteLoggingLevel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the number of seconds to wait to check the body for the original message.
        /// </summary>
        int SecondsToWaitToValidateBodyChanges { get; set; }

        /// <summary>
        /// Address to be used when sending test mail.
        /// </summary>
        string SentTestMailAddress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the refresh token TTL in hours if a sign-in did not occur using Single-Sign-On (SSO).
        /// </summary>
        int ShortRefreshTokenSSOTTLHours { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the refresh token TTL in hours if a sign-in did not occur with the "trust this device" (TTS) flag.
        /// </summary>
        int ShortRefreshTokenTTLHours { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the confirmation dialog should appear when the user logs out.
        /// </summary>
        bool ShowConfirmationDialogWhenLoggedOut { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the send confirmation box should be shown.
        /// </summary>
        bool ShowSendConfirmation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the test warning has to be shown.
        /// </summary>
        bool ShowTestWarning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether XAML (Wpf, WPF) exceptions should be ignored 
        /// as the main exception is much more relevant compared to XAML. For development purposes only!
        /// </summary>
        bool ShowXamlExceptions { get; set; }

        /// <summary>
        /// Skip the hidden toast message that gets fired after adding a file-attachment in the regular composer.
        /// </summary>
        bool SkipFileAddingToast { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether sent items are synchronized with the backend.
        /// </summary>
        bool SyncSentItemsWithBackend { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a auto-re-login for Single Sign-On (SSO) sessions is attempted from within NT.OutlookAddin.
        /// </summary>
        /// <value>
        /// <c>true</c> if the auto-re-login for SSO sessions is attempted from within the Windows Single Sign-On integration component;
        /// <c>false</c> if not.
        /// </value>
        bool TryAutoReloginSso { get; set; }

        /// <summary>
        /// There are hosters who use a propertybag property as an ID for correlating mails in the backend. However, because Outlook
        /// does not take/copy property bags when a message is sent from a delegated folder, it is possible to obtain a new mail identifier
        /// when the email is sent but even when the email is already in Outbox.
        /// </summary>
        bool UpdateAttachmentId { get; set; }

        /// <summary>
        /// Gets or sets a value for chosen redirect flow.
        /// The value determines if user should be redirected to email verification process by default when
        /// attempted to open message.
        /// </summary>
        bool UseEmailVerificationAsDefault { get; set; }

        /// <summary>
        /// There are hosters who use message throttling to limit the number of messages sent per time. To manage timestamps correctly, the message has to be updated after/before sending.
        /// </summary>
        bool UseMessageUpdateThrottling { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plugin uses a "thorough" more performant method to resolve currently opened mail items.
        /// </summary>
        bool UseThoroughMailResolutionMethod { get; set; }

        /// <summary>
        /// Melvimex Analytics Rest API url.
        /// </summary>
        string MelvimexAnalyticsApiUrl { get; set; }

        /// <summary>
        /// Melvimex Analytics TCP port.
        /// </summary>
        int MelvimexAnalyticsPort { get; set; }

        /// <summary>
        /// Gets or sets a url of the address of the Melvimex API.
        /// </summary>
        [Url(ErrorMessage = "MelvimexApi must be a valid URL")]
        string MelvimexApi { [return: NotNull] get; set; }

        /// <summary>
        /// Gets or sets a url of the address of the Melvimex API fallback host.
        /// </summary>
        string MelvimexApiFallbackHost { get; set; }

        /// <summary>
        /// Gets or sets a url of the address of the Melvimex Sign API.
        /// </summary>
        [Url(ErrorMessage = "SignApi must be a valid URL")]
        string SignApi { get; set; }

        /// <summary>
        /// Gets or sets a url of the address of the Melvimex Sign API fallback host.
        /// </summary>
        string SignApiFallbackHost { get; set; }

        /// <summary>
        /// Gets or sets a url of the support site for Melvimex.
        /// </summary>
        string MelvimexSupport { get; set; }

        /// <summary>
        /// Gets or sets a url of the address of the Melvimex web app.
        /// </summary>
        [Url(ErrorMessage = "MelvimexWebApp must be a valid URL")]
        string MelvimexWebApp { [return: NotNull] get; set; }

        /// <summary>
        /// Gets or sets a url of the address of the Melvimex Website.
        /// </summary>
        string MelvimexWebsite { get; set; }

        /// <summary>
        /// Gets or sets the url of the address of the Melvimex websocket that provides real-time notifications.
        /// </summary>
        string MelvimexWebSocket { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the number of retries that should be performed.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessage = "MelvimexWebSocketMaxRetry must be a non-negative number")]
        int MelvimexWebSocketMaxRetry { get; set; }

        /// <summary>
        /// Gets or sets a value for chosen MSIP labels.
        /// The value determines if the user is able to use MSIP labels on messages.
        /// </summary>
        bool EnableMSIPLabels { get; set; }

        /// <summary>
        /// Gets or sets the Melvimex island id.
        /// </summary>
        string MelvimexIslandId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plugin makes calls to the fallback domain when necessary (for e.g. when UAT is down).
        /// </summary>
        bool EnableFallbackHost { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plugin is in DLP Only mode.
        /// If this setting is enabled, the plugin will log-in the user and enable the DLP support only.
        /// </summary>
        bool PluginInDLPOnlyMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the maximum size of a secure attachment that can be sent.
        /// </summary>
        [Range(0, int.MaxValue,
            ErrorMessage = "MaxSizeForAttachmentsToSendSecurely must be a non-negative number")]
        int MaxSizeForAttachmentsToSendSecurely { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Bcc forwarding should be accepted in the plugin.
        /// </summary>
        bool EnableBccForwarding { get; set; }

        /// <summary>
        /// Gets or sets a string value containing keys of properties that are lowered case
        /// </summary>
        string LoweredCaseUserProperties { get; set; }

        /// <summary>
        /// Gets or sets a string value containing keys of properties that are to be saved to disk
        /// </summary>
        string UserPropertiesToSaveToDisk { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to disconnect and reconnect websocket connections
        /// on folder changes.
        /// </summary>
        bool ReconnectEventsOnFolderChanges { get; set; }

        /// <summary>
        /// Enables collecting the plugin metrics that will be sent to otlp metric server.
        /// </summary>
        bool EnableMetricsCollection { get; set; }
    }
}
