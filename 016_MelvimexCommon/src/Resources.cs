/*
 * Collects fixed application settings in one static class: TimeSpan intervals, delays and
 * timeouts, opaque WPF colors, queue names with matching thread counts, limits, text templates and
 * a small nested set of environment names. The only behaviour is FromRgbToHex, which turns any of
 * the colors into a hex string.
 */
using System;
using System.Windows.Media;

namespace Melvimex.Common
{
    [Obsolete("Use ApplicationConstants.* instead.")]
    public static class Resources
    {
        /// <summary>
        /// TimeSpan can't be a const, so the intervals are static readonly fields, set once during
        /// type initialization.
        /// </summary>
        public static readonly TimeSpan CheckGCInterval = TimeSpan.FromSeconds(5.0);

        public static readonly TimeSpan ConnectedServicesDataLoadDelay = TimeSpan.FromSeconds(4.0);

        public static readonly TimeSpan ContactUpdateInterval = TimeSpan.FromMinutes(10.0);

        public static readonly TimeSpan CreateFileSlotApiTimeout = TimeSpan.FromSeconds(20.0);

        public static readonly TimeSpan DraftValidateApiTimeout = TimeSpan.FromSeconds(15.0);

        public static readonly TimeSpan GCCompactPeriod = TimeSpan.FromSeconds(2.0);

        public static readonly TimeSpan GeneralApiTimeout = TimeSpan.FromSeconds(15.0);

        public static readonly TimeSpan InitialKillDelay = TimeSpan.FromMilliseconds(500.0);

        public static readonly TimeSpan IntroductionWindowDelay = TimeSpan.FromSeconds(4.0);

        public static readonly TimeSpan LoggingKeepPeriod = TimeSpan.FromDays(7.0);

        /// <summary>
        /// The long refresh-token lifetime is 30 days, that is 720 hours, sixty times the 12-hour
        /// short one.
        /// </summary>
        public static readonly TimeSpan ShortRefreshTokenTTL = TimeSpan.FromHours(12.0);

        public static readonly TimeSpan LongRefreshTokenTTL = TimeSpan.FromDays(30.0);

        /// <summary>
        /// Together with MinimumTimeToLiveTlsaRecord this gives a span of 30 minutes to 24 hours,
        /// with the upper bound 48 times the lower.
        /// </summary>
        public static readonly TimeSpan MaximumTimeToLiveTlsaRecord = TimeSpan.FromHours(24.0);

        /// <summary>
        /// 0.2 seconds is 200 ms, fifty times shorter than the 10 seconds of MessagePollPeriod.
        /// </summary>
        public static readonly TimeSpan MessageMaxPollPeriod = TimeSpan.FromSeconds(0.2);

        public static readonly TimeSpan MessagePollPeriod = TimeSpan.FromSeconds(10.0);

        public static readonly TimeSpan MinimumTimeBetweenRevokeDeleteUpdating = TimeSpan.FromHours(1.0);

        public static readonly TimeSpan MinimumTimeToLiveTlsaRecord = TimeSpan.FromMinutes(30.0);

        public static readonly TimeSpan IntervalCheckTlsaRecordWhenNotFound = TimeSpan.FromDays(7.0);

        public static readonly TimeSpan PersistentDataLifeTime = TimeSpan.FromDays(14.0);

        public static readonly TimeSpan RecheckRemoteConfigPeriod = TimeSpan.FromMinutes(30.0);

        public static readonly TimeSpan RecheckSamlPeriod = TimeSpan.FromMinutes(10.0);

        public static readonly TimeSpan ReconnectTimeout = TimeSpan.FromSeconds(60.0);

        public static readonly TimeSpan RefreshCompleteTimeout = TimeSpan.FromSeconds(30.0);

        public static readonly TimeSpan SentItemsSynchDelay = TimeSpan.FromHours(1.0);

        public static readonly TimeSpan SettingsRefreshPeriod = TimeSpan.FromMinutes(5.0);

        public static readonly TimeSpan StartFromDraftRetryDelay = TimeSpan.FromMilliseconds(500.0);

        public static readonly TimeSpan StartupDelay = TimeSpan.FromMilliseconds(1.0);

        public static readonly TimeSpan UpdateAddinFirstDelay = TimeSpan.FromSeconds(5.0);

        public static readonly TimeSpan UpdateAddinRecheckPeriod = TimeSpan.FromMinutes(30.0);

        /// <summary>
        /// 2000 ms is 2 seconds, the same length as MinTimeBeforeNextValidationInSeconds, whose
        /// TotalSeconds reads 2.0.
        /// </summary>
        public static readonly TimeSpan ValidationCancelTimeout = TimeSpan.FromMilliseconds(2000.0);

        public static readonly TimeSpan MinTimeBeforeNextValidationInSeconds = TimeSpan.FromSeconds(2.0);

        public static readonly TimeSpan ValidationPollingPeriod = TimeSpan.FromSeconds(0.3);

        /// <summary>
        /// The websocket waits rise from 1 second (ReconnectShortWait) through 5 and 30 seconds to
        /// a 30-minute maximum, that is 1,800 seconds.
        /// </summary>
        public static readonly TimeSpan WebsocketFailedReconnectWait = TimeSpan.FromSeconds(30.0);

        public static readonly TimeSpan WebsocketMaxReconnectWait = TimeSpan.FromMinutes(30.0);

        public static readonly TimeSpan WebsocketPingPeriod = TimeSpan.FromSeconds(10.0);

        public static readonly TimeSpan WebsocketReconnectShortWait = TimeSpan.FromSeconds(1.0);

        public static readonly TimeSpan WebsocketReconnectWait = TimeSpan.FromSeconds(5.0);

        /// <summary>
        /// FromMinutes takes a double; the int literals 5 and 30 convert implicitly, giving the
        /// same spans as 5.0 and 30.0.
        /// </summary>
        public static readonly TimeSpan VersionCheckRetryInterval = TimeSpan.FromMinutes(5);

        public static readonly TimeSpan VersionCheckRegularInterval = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Each color sets A to 255 explicitly. A Color built by an object initializer starts with
        /// every channel at 0, so leaving out A would make it fully transparent.
        /// </summary>
        public static readonly Color CloverGreen = new Color { A = 255, R = 0, G = 73, B = 61 };

        public static readonly Color LavaRedColor = new Color
        {
            A = 255, 
            R = 232, 
            G = 27, 
            B = 66
        };

        public static readonly Color WhiteColor = new Color
        {
            A = 255, 
            R = 255, 
            G = 255, 
            B = 255
        };

        /// <summary>
        /// Same opaque black as MelvimexBlack.
        /// </summary>
        public static readonly Color PrimaryColor = new Color
        {
            A = 255,
            R = 0,
            G = 0,
            B = 0
        };
        
        /// <summary>
        /// Each channel is 17, which is 0x11, so FromRgbToHex gives "#111111", a near-black
        /// distinct from the "#000000" of PrimaryColor.
        /// </summary>
        public static readonly Color TextDefaultColor = new Color
        {
            A = 255,
            R = 17,
            G = 17,
            B = 17
        };

        public static readonly Color MelvimexBlack = new Color()
        {
            A = 255,
            R = 0x00,
            G = 0x00,
            B = 0x00,
        };

        /// <summary>
        /// Hex literals map straight onto the output of FromRgbToHex: this one becomes "#FF3600".
        /// </summary>
        public static readonly Color MelvimexOrange = new Color()
        {
            A = 255,
            R = 0xff,
            G = 0x36,
            B = 0x00,
        };

        public static readonly Color MelvimexPeach = new Color()
        {
            A = 255,
            R = 0xfa,
            G = 0xb9,
            B = 0xa0,
        };

        public static readonly Color MelvimexGreen = new Color()
        {
            A = 255,
            R = 0x66,
            G = 0x72,
            B = 0x62,
        };

        public static readonly Color MelvimexGray1 = new Color()
        {
            A = 255,
            R = 0xaa,
            G = 0xae,
            B = 0xb3,
        };

        public static readonly Color MelvimexGray2 = new Color()
        {
            A = 255,
            R = 0xd6,
            G = 0xdb,
            B = 0xd8,
        };

        public static readonly Color MelvimexGray3 = new Color()
        {
            A = 255,
            R = 0xea,
            G = 0xed,
            B = 0xf0,
        };

        public static readonly Color DarkGray = new Color()
        {
            A = 255, 
            R = 128,
            G = 128,
            B = 128
        };

        /// <summary>
        /// The remaining values are const, so their text and numbers are copied into each assembly
        /// that reads them; changing one means rebuilding those callers, unlike the static readonly
        /// fields above.
        /// </summary>
        public const string AssetQueueName = "AssetQueue";

        /// <summary>
        /// Queue names and thread counts come in pairs: Asset 3, Contact 5, Download 3, OpenedBy 1,
        /// Scan 1 and Upload 3. AttachmentSaveQueueName has no count in this class.
        /// </summary>
        public const int AssetThreadCount = 3;

        public const string AttachmentSaveQueueName = "AttachmentSaveQueue";

        public const string BlackholeHeader = "melvimex-action";

        public const string BlackholeHeaderValue = "discard";

        public const string CaptionSuffix = "_Caption";

        public const int ConnectionRetry = 5;

        public const string ContactQueueName = "ContactQueue";

        public const int ContactUpdateThreadCount = 5;

        /// <summary>
        /// "o" is the standard round-trip date format specifier. It writes the full fraction of
        /// seconds and any offset, so the text parses back to the same value.
        /// </summary>
        public const string DateTimeFormat = "o";

        public const int DefaultImageCacheSize = 64;

        public const string DownloadQueueName = "DownloadQueue";

        public const int DownloadThreadCount = 3;

        /// <summary>
        /// 0x1400000 is 20,971,520, that is 20 × 1024 × 1024.
        /// </summary>
        public const int ForwardAttachmentWarningSize = 0x1400000;

        public const int MaxFileCount = 50;

        public const string NotSet = "????????????????????";

        public const string OpenedByQueueName = "OpenedByQueue";

        public const int OpenedByUpdateThreadCount = 1;

        public const string HighlyConfidentialDomainsWildCard = "*";

        /// <summary>
        /// A fraction, not a percent: 0.9 of MaxFileCount's 50 would be 45.
        /// </summary>
        public const double PercentageOfTotalFilesAddingAsFile = 0.9;

        public const string ScanQueueName = "ScanQueue";

        public const int ScanThreadCount = 1;

        public const string ScreenTipSuffix = "_Screentip_message";

        public const string SuperTipSuffix = "_Supertip_message";

        public const string TermsAndCondition = "https://www.vendor.example/terms-and-conditions";

        public const int UploadMaxRetryCount = 20;

        public const int UploadMaxRetryResetCount = 10;

        /// <summary>
        /// Unlike the spans above, these two are bare numbers with no unit attached, one an int and
        /// one a double.
        /// </summary>
        public const int UploadProgressRefreshInterval = 200;

        public const string UploadQueueName = "UploadQueue";

        public const double UploadSpeedRefreshInterval = 0.4;

        public const string MelvimexComAPI = "https://app.vendor.example/api/";

        public const int UploadThreadCount = 3;

        /// <summary>
        /// Built from year, month and day only, so the time is midnight and the Kind is
        /// Unspecified.
        /// </summary>
        public static readonly DateTime MelvimexDateOfStart = new DateTime(
            2015, 3, 23);

        public static readonly string MelvimexHTMLFontFamily =
            "-apple -system, BlinkMacSystemFont, 'Segoe UI', Roboto, 'Helvetica Neue', sans-serif";

        public const string MelvimexApiVersion = "1.56.52";

        public const string MelvimexLogoUrl =
            "https://media.vendor.example/email/logo_small_20px.png";

        public const string MelvimexSupportEmail = "support@vendor.example";

        public const string MelvimexSupportPhone = "+31 (0) 00 00 00 000";

        /// <summary>
        /// The {0} items in these templates are composite-format placeholders, to be filled with
        /// string.Format before use.
        /// </summary>
        public const string MelvimexWebAppForgotPWEmail = "forgot-password?email={0}";

        public const string MelvimexWebAppOAuthEditProfile = "/login/authorize?page=settings/profile";

        public const string MelvimexWebAppOAuthEditSecurity = "/login/authorize?page=settings/security";

        public const string MelvimexWebAppOAuthShare = "/login/authorize?page=conversations/open/{0}";

        public const string MelvimexWebAppSignupEmail = "/signup/freemium?email={0}";

        public const string MelvimexShipRightFeedbackPage = "https://vendor.example/feedback";

        /// <summary>
        /// Each value spells its own field name. Default string equality is ordinal, so "qa" would
        /// not match QA.
        /// </summary>
        public static class BackendEnvironment
        {
            public const string COM = "COM";

            public const string ORG = "ORG";

            public const string QA = "QA";

            public const string LOCAL = "LOCAL";
        }

        /// <summary>
        /// Formats R, G and B with "X2", two uppercase hex digits each, and drops the alpha
        /// channel. LavaRedColor (232, 27, 66) becomes "#E81B42", or "E81B42" when includeHashtag
        /// is false, and the 128s of DarkGray give "#808080".
        /// </summary>
        public static string FromRgbToHex(Color color, bool includeHashtag = true)
        {
            return (includeHashtag ? "#" : "") + color.R.ToString("X2") + color.G.ToString("X2") +
                   color.B.ToString("X2");
        }
    }
}
