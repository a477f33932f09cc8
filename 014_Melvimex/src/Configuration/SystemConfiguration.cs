/*
 * A mutable settings bag, mostly plain auto-properties, plus read-only properties derived from the
 * host and environment fields. Host name, version and bitness, OSVersion, Is64BitOperatingSystem
 * and AssemblySemanticVersion feed OutlookVersionDetailed, SystemVersionDetailed and
 * DotNetVersionDetailed, and the two user-agent getters join those three. Every derived value is
 * recomputed on each read, so the inputs can be set in any order. The user agents stay null until
 * every input is non-blank. HandleOutlookVersion maps the host version string to an enum, and
 * HandleOutlookYear reads a year back out of that enum's member name.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Melvimex.Collections;

#pragma warning disable CA1416 // Validate platform compatibility

namespace Melvimex.Configuration
{
    /// <summary>
    /// InstanceId and UserEmailMapping are the only properties initialised to non-default values,
    /// and both carry the markers for skipping registry and remote handling.
    /// </summary>
    public class SystemConfiguration : ISystemConfigurationInSettings
    {
        public string AddinHostBitness { get; set; }

        public string AddinHostName { get; set; }

        public string AddinHostVersion { get; set; }

        public const string SystemConfigurationDefaultsSection = "SystemConfigurationDefaults";

        public string AssemblySemanticVersion { get; set; }

        public string AssemblyInformationalVersion { get; set; }

        public string OSVersion { get; set; }

        /// <summary>
        /// Null when OSVersion is blank; otherwise OSVersion "10" on a 64-bit system gives "Windows
        /// 10 x64".
        /// </summary>
        public string SystemVersionDetailed => !string.IsNullOrWhiteSpace(OSVersion)
                && !string.IsNullOrWhiteSpace(OSVersion)
                ? $"Windows {OSVersion} {(Is64BitOperatingSystem ? "x64" : "x86")}" : null;

        /// <summary>
        /// Parsed afresh from AddinHostVersion on every read; nothing is cached.
        /// </summary>
        public OutlookVersion OutlookVersion => HandleOutlookVersion(AddinHostVersion);

        /// <summary>
        /// Year text taken from the enum name, e.g. "2013", or empty when no year can be read.
        /// </summary>
        public string OutlookVersionYearString => HandleOutlookYear(AddinHostVersion);

        public string OutlookVersionDetailed =>
            !string.IsNullOrWhiteSpace(AddinHostName)
            && !string.IsNullOrWhiteSpace(OutlookVersionYearString)
            && !string.IsNullOrWhiteSpace(AddinHostVersion)
            && !string.IsNullOrWhiteSpace(AddinHostBitness) ?
                $"{AddinHostName} {OutlookVersionYearString} {AddinHostVersion} {AddinHostBitness}" : null;

        public string MelvimexSocketUserAgent
        {
            get
            {
                // Any blank piece makes the getter return null, so callers must cope with a
                // missing user agent until host, OS and assembly details are filled in.
                if (string.IsNullOrWhiteSpace(OutlookVersionDetailed) ||
                    string.IsNullOrWhiteSpace(SystemVersionDetailed) ||
                    string.IsNullOrWhiteSpace(DotNetVersionDetailed) ||
                    string.IsNullOrWhiteSpace(AssemblySemanticVersion))
                {
                    return null;
                }

                string restOfMelvimexUserAgent = $"{OutlookVersionDetailed}; {SystemVersionDetailed}; {DotNetVersionDetailed}";
                // Differs from MelvimexUserAgent only by the "/WebSocket" product token.
                return $"Melvimex Office Plug-in/{AssemblySemanticVersion}/WebSocket ({restOfMelvimexUserAgent})";

            }
        }

        public string MelvimexUserAgent
        {
            get
            {
                if (string.IsNullOrWhiteSpace(OutlookVersionDetailed) ||
                    string.IsNullOrWhiteSpace(SystemVersionDetailed) ||
                    string.IsNullOrWhiteSpace(DotNetVersionDetailed) ||
                    string.IsNullOrWhiteSpace(AssemblySemanticVersion))
                {
                    return null;
                }

                string restOfMelvimexUserAgent = $"{OutlookVersionDetailed}; {SystemVersionDetailed}; {DotNetVersionDetailed}";
                return $"Melvimex Office Plug-in/{AssemblySemanticVersion} ({restOfMelvimexUserAgent})";

            }
        }

        /// <summary>
        /// This one flag drives the x64/x86 suffix of both SystemVersionDetailed and
        /// DotNetVersionDetailed.
        /// </summary>
        public bool Is64BitOperatingSystem { get; set; }

        /// <summary>
        /// The runtime text is fixed and only the suffix varies, so this value is never blank.
        /// </summary>
        public string DotNetVersionDetailed => $".Net 4.8 {(Is64BitOperatingSystem ? "x64" : "x86")}";

        public string AccountCacheLocation { get; set; }
        public bool AutoEnableSsoAccounts { get; set; }
        public bool Base64EncodeAnalyticsLogging { get; set; }
        public int CharacterDifferenceToValidate { get; set; }
        public string CultureOverwrite { get; set; }
        public bool DebugSettings { get; set; }
        public int DefaultConnectionLimit { get; set; }
        public bool DisableApiRateLimiter { get; set; }
        public bool UpdateAttachmentId { get; set; }
        public bool DoNotShowTutorials { get; set; }
        public bool EnableAnalyticsLogging { get; set; }
        public bool EnableRemoteLogging { get; set; }
        public bool EnableMultipartUpload { get; set; }
        public bool EnableUnsecureForwarding { get; set; }
        public int ErrorRateLimitMaxDelay { get; set; }
        public int ErrorRateLimitStepDelay { get; set; }
        public bool FirstTime { get; set; }
        public string HighlyConfidentialDomains { get; set; }
        public bool HighlyConfidentialDomainsBlocksMelvimexSending { get; set; }
        public bool EnableFileLogging { get; set; }

        public bool InterruptUserSendFlowUponBRViolations { get; set; }

        public bool IsHttpsAnalytics { get; set; }
        public bool KillIExplorerProcess { get; set; }
        public DateTime LastCheckNoTlsaFound { get; set; }
        public bool LowAnimationFrameRate { get; set; }
        public int MaxSizeForAttachmentsToAttachToMail { get; set; }
        public int MultipartUploadConcurrency { get; set; }
        public bool NeverHideTopBar { get; set; }
        public string PinRootCertificateOverride { get; set; }
        public bool ProperShutdown { get; set; }
        public LogLevel ConsoleLoggingLevel { get; set; }
        public LogLevel FileLoggingLevel { get; set; }
        public LogLevel RemoteLoggingLevel { get; set; }
        public int SecondsToWaitToValidateBodyChanges { get; set; }
        public bool EnableMailAssistedSubmission { get; set; }
        public bool EnableMelvimexAttachmentsWithMailAssistedSubmission { get; set; }
        /// <summary>
        /// Reading the pair (mail-assisted, attachments-with-mail-assisted): (false, any) gives
        /// true, (true, true) gives true, and (true, false) gives false.
        /// </summary>
        public bool AreMelvimexAttachmentsEnabled => !EnableMailAssistedSubmission || (EnableMailAssistedSubmission && EnableMelvimexAttachmentsWithMailAssistedSubmission);
        public string SentTestMailAddress { get; set; }
        public string ExcludedAccountsForDefaultSentItemsFolderDetection { get; set; }
        public bool ShowConfirmationDialogWhenLoggedOut { get; set; }
        public bool ShowSendConfirmation { get; set; }
        public bool ShowTestWarning { get; set; }
        public bool ShowXamlExceptions { get; set; }
        public bool SyncSentItemsWithBackend { get; set; }
        public bool TryAutoReloginSso { get; set; }
        public bool UseEmailVerificationAsDefault { get; set; }
        public bool EnableWebsocketLogging { get; set; }
        public string MelvimexAnalyticsApiUrl { get; set; }
        public int MelvimexAnalyticsPort { get; set; }

        /// <summary>
        /// [Url] only takes effect when DataAnnotations validation runs over the object. NotNull on
        /// the getter is a nullable-analysis hint and does not stop a null from being stored.
        /// </summary>
        [Url(ErrorMessage = "MelvimexApi must be a valid URL")]
        public string MelvimexApi { [return: NotNull] get; set; }
        public string MelvimexApiFallbackHost { get; set; }

        [Url(ErrorMessage = "SignApi must be a valid URL")]
        public string SignApi { get; set; }
        public string SignApiFallbackHost { get; set; }
        public string MelvimexSupport { get; set; }

        [Url(ErrorMessage = "MelvimexWebApp must be a valid URL")]
        public string MelvimexWebApp { [return: NotNull] get; set; }
        public string MelvimexWebsite { get; set; }
        public string MelvimexWebSocket { get; set; }
        /// <summary>
        /// [Range] rejects negative values only during validation; the int property itself accepts
        /// any value.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessage = "MelvimexWebSocketMaxRetry must be a non-negative number")]
        public int MelvimexWebSocketMaxRetry { get; set; }
        public bool EnableMelvimexSign { get; set; }
        public bool EnableAutomaticFileDecryption { get; set; }
        public string InstallationId { get; set; }
        public string MailboxesWithoutOutboxRights { get; set; }
        public bool UseThoroughMailResolutionMethod { get; set; }
        public bool SkipFileAddingToast { get; set; }
        public bool PrintMessageAsPdf { get; set; }
        public bool EnableConnectedServices { get; set; }
        public int ShortRefreshTokenTTLHours { get; set; }
        /// <summary>
        /// Built fresh from the hour count on each read. For example, 36 gives 1.12:00:00, and a
        /// negative count gives a negative span.
        /// </summary>
        public TimeSpan ShortRefreshTokenTTL => new TimeSpan(ShortRefreshTokenTTLHours, 0, 0);

        public int ShortRefreshTokenSSOTTLHours { get; set; }
        /// <summary>
        /// Uses the same hours-to-TimeSpan conversion for the SSO variant.
        /// </summary>
        public TimeSpan ShortRefreshTokenSSOTTL => new TimeSpan(ShortRefreshTokenSSOTTLHours, 0, 0);
        public bool AddAttachmentsToSentItemsDirectly { get; set; }
        public bool UseMessageUpdateThrottling { get; set; }

        public bool EnableNTA7516Features { get; set; }
        public bool ValidateAccountSessionsOnAccountManagement { get; set; }

        public bool EnableMSIPLabels { get; set; }
        public string MelvimexIslandId { get; set; }

        public bool EnableFallbackHost { get; set; }
        public bool PluginInDLPOnlyMode { get; set; }
        public string LoweredCaseUserProperties { get; set; }

        /// <summary>
        /// Each constructed instance gets its own random GUID string unless one is assigned.
        /// </summary>
        [IgnoreInRegistry]
        [IgnoreInRemote]
        public string InstanceId { get; set; } = Guid.NewGuid().ToString();

        [Range(0, int.MaxValue, ErrorMessage = "MaxSizeForAttachmentsToSendSecurely must be a non-negative number")]
        public int MaxSizeForAttachmentsToSendSecurely { get; set; }

        public bool EnableBccForwarding { get; set; }
        public string UserPropertiesToSaveToDisk { get; set; }
        public bool ReconnectEventsOnFolderChanges { get; set; }
        public bool EnableMetricsCollection { get; set; }

        /// <summary>
        /// Starts as an empty dictionary rather than null, so lookups work before any mapping is
        /// loaded.
        /// </summary>
        [IgnoreInRegistry]
        [IgnoreInRemote]
        public SerializableStringDictionary UserEmailMapping { get; set; } = new SerializableStringDictionary();

        /// <summary>
        /// Only the first dot-separated part picks the major version. For "16", the fourth part is
        /// treated as a build number and checked against two thresholds, highest first.
        /// </summary>
        private static OutlookVersion HandleOutlookVersion(string strVersion)
        {
            if (strVersion != null && strVersion.Length > 0)
            {
                string[] s = strVersion.Split('.');

                string first = s.FirstOrDefault();
                switch (first)
                {
                    case "15":
                        return OutlookVersion.Outlook_2013;
                    case "16":
                        // For example, "16.0.0.17000" gives Outlook_0365 and "16.0.0.12000" gives
                        // Outlook_2019. "16.0.0.9000", "16.0" (fewer than four parts) and a
                        // non-numeric fourth part all fall through to Outlook_2016.
                        if (s.Length >= 4 &&
                            int.TryParse(s[3], out int build))
                        {
                            if (build >= 16626)
                            {
                                return OutlookVersion.Outlook_0365;
                            }
                            else if (build >= 10336)
                            {
                                return OutlookVersion.Outlook_2019;
                            }

                        }
                        return OutlookVersion.Outlook_2016;

                    // Any other major version maps to NotOutlook, including "14" or a string
                    // without dots such as "abc".
                    default:
                        return OutlookVersion.NotOutlook;
                }
            }
            else
            {
                return OutlookVersion.NotOutlook;
            }
        }

        /// <summary>
        /// Reads the last four characters of the enum member name. Outlook_2013 gives "2013".
        /// Outlook_0365 gives "0365", which parses to 365 and comes back as "365". NotOutlook ends
        /// in "look", fails to parse and yields empty.
        /// </summary>
        private static string HandleOutlookYear(string strVersion)
        {
            if (strVersion == null || strVersion.Length == 0) return string.Empty;

            string outlookVersion = HandleOutlookVersion(strVersion).ToString();
            // The catch covers Substring throwing for a member name shorter than four characters;
            // any failure falls through to the empty string.
            try
            {
                int parseInt;
                if (int.TryParse(
                    outlookVersion.Substring(outlookVersion.Length - 4),
                    out parseInt))
                {
                    return parseInt.ToString();
                }
            }
            catch { }
            return string.Empty;
        }
    }
}

#pragma warning restore CA1416 // Validate platform compatibility
