namespace Melvimex.Communication.Api.Models
{
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// Required properties are: action, or either expiresAt or expiresIn. When both expiresAt and expiresIn are provided, only expiresAt will be used.
    /// </summary>
    public class ScheduledExpirationDefaultOptions
    {
        // Action
        /// <summary>Gets or sets ScheduledExpirationDefaultOptions.Action</summary>
        [ JsonProperty("action", NullValueHandling = NullValueHandling.Ignore ) ]
        [ JsonConverter(typeof(TolerantStringEnumConverter)) ]
        public EMessageExpirationAction? Action { get; set; }
        /// <summary>
        /// Nullable and left out of the JSON when unset, unlike the request type where Action is
        /// required.
        /// </summary>
        public static ValidatorBase Action_Validator = new ValidatorBase(
        false
        );
        
        // Duration
        /// <summary>Gets or sets ScheduledExpirationDefaultOptions.Duration</summary>
        [ JsonProperty("duration", NullValueHandling = NullValueHandling.Ignore ) ]
        public string Duration { get; set; }
        /// <summary>
        /// An ISO 8601 style duration such as "P3D" or "PT12H". Each part may be negative or use
        /// "," or "." for a fraction. "P" alone and a bare "T" with no number after it do not
        /// match.
        /// </summary>
        public static ValidatorString Duration_Validator = new ValidatorString(
        null,
        null,
        "^P(?!$)(-?(\\d+[,.])?\\d+Y)?(-?(\\d+[,.])?\\d+M)?(-?(\\d+[,.])?\\d+W)?(-?(\\d+[,.])?\\d+D)?(T(?=\\d)(-?(\\d+[,.])?\\d+H)?(-?(\\d+[,.])?\\d+M)?(-?(\\d+[,.])?\\d+S)?)?$",
        false
        );


        // Validate
        /// <summary>
        /// ScheduledExpirationDefaultOptionsの検証
        /// </summary>
        public bool Validate()
        {
            // This always returns true; no field of these options is checked here.
            return true;
        }
    }
}
