namespace Melvimex.Communication.Api.Models
{
    using System;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// Required properties are: action, or either expiresAt or expiresIn. When both expiresAt and expiresIn are provided, only expiresAt will be used.
    /// </summary>
    public class ScheduledExpirationRequest
    {
        // Action
        /// <summary>Gets or sets ScheduledExpirationRequest.Action</summary>
        [ JsonProperty("action") ]
        [ JsonConverter(typeof(TolerantStringEnumConverter)) ]
        public EMessageExpirationAction Action { get; set; }
        /// <summary>
        /// A non-nullable enum that is always written, so an unset Action sends the default member.
        /// </summary>
        public static ValidatorBase Action_Validator = new ValidatorBase(
        true
        );
        
        // ExpiresAt
        /// <summary>Gets or sets ScheduledExpirationRequest.ExpiresAt</summary>
        [ JsonProperty("expiresAt", NullValueHandling = NullValueHandling.Ignore ) ]
        public DateTimeOffset? ExpiresAt { get; set; }
        /// <summary>
        /// The summary says ExpiresAt takes precedence over ExpiresIn when both are sent. Neither
        /// field is checked by Validate.
        /// </summary>
        public static ValidatorBase ExpiresAt_Validator = new ValidatorBase(
        false
        );
        
        // ExpiresIn
        /// <summary>Gets or sets ScheduledExpirationRequest.ExpiresIn</summary>
        [ JsonProperty("expiresIn", NullValueHandling = NullValueHandling.Ignore ) ]
        public string ExpiresIn { get; set; }
        /// <summary>
        /// A duration such as "P30D" or "PT1H30M"; it is only used when ExpiresAt is absent.
        /// </summary>
        public static ValidatorString ExpiresIn_Validator = new ValidatorString(
        null,
        null,
        "^P(?!$)(-?(\\d+[,.])?\\d+Y)?(-?(\\d+[,.])?\\d+M)?(-?(\\d+[,.])?\\d+W)?(-?(\\d+[,.])?\\d+D)?(T(?=\\d)(-?(\\d+[,.])?\\d+H)?(-?(\\d+[,.])?\\d+M)?(-?(\\d+[,.])?\\d+S)?)?$",
        false
        );


        // Validate
        /// <summary>
        /// ScheduledExpirationRequestの検証
        /// </summary>
        public bool Validate()
        {
            // Only Action is checked; the rule that one of ExpiresAt or ExpiresIn must be present
            // is not enforced here.
            return true
                && Action_Validator.Validate(Action)
                ;
        }
    }
}
