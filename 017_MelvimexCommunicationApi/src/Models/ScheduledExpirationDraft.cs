/*
 * Holds a partial expiration setting in which every property is optional and omitted from JSON
 * when null. Validate returns true without calling any of the three validators, so pattern and
 * presence checks happen only if a caller runs them separately.
 */
namespace Melvimex.Communication.Api.Models
{
    using System;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// Properties are partial expiration request
    /// </summary>
    public class ScheduledExpirationDraft
    {
        // Action
        /// <summary>Gets or sets ScheduledExpirationDraft.Action</summary>
        [ JsonProperty("action", NullValueHandling = NullValueHandling.Ignore ) ]
        [ JsonConverter(typeof(TolerantStringEnumConverter)) ]
        public EMessageExpirationAction? Action { get; set; }
        public static ValidatorBase Action_Validator = new ValidatorBase(
        false
        );
        
        // ExpiresAt
        /// <summary>Gets or sets ScheduledExpirationDraft.ExpiresAt</summary>
        [ JsonProperty("expiresAt", NullValueHandling = NullValueHandling.Ignore ) ]
        public DateTimeOffset? ExpiresAt { get; set; }
        public static ValidatorBase ExpiresAt_Validator = new ValidatorBase(
        false
        );
        
        // ExpiresIn
        /// <summary>Gets or sets ScheduledExpirationDraft.ExpiresIn</summary>
        [ JsonProperty("expiresIn", NullValueHandling = NullValueHandling.Ignore ) ]
        public string ExpiresIn { get; set; }
        /// <summary>
        /// The pattern has the shape of an ISO 8601 duration. "P" is followed by optional Y, M, W
        /// and D parts in that order, then optionally "T" with H, M and S parts. (?!$) rejects a
        /// bare "P", and T(?=\d) requires a digit right after T. So "P1DT2H", "P1.5D" and "P-1D"
        /// match, while "PT", "PT-1H" and "P1D1Y" fail.
        /// </summary>
        public static ValidatorString ExpiresIn_Validator = new ValidatorString(
        null,
        null,
        "^P(?!$)(-?(\\d+[,.])?\\d+Y)?(-?(\\d+[,.])?\\d+M)?(-?(\\d+[,.])?\\d+W)?(-?(\\d+[,.])?\\d+D)?(T(?=\\d)(-?(\\d+[,.])?\\d+H)?(-?(\\d+[,.])?\\d+M)?(-?(\\d+[,.])?\\d+S)?)?$",
        false
        );


        // Validate
        /// <summary>
        /// ScheduledExpirationDraftの検証
        /// </summary>
        public bool Validate()
        {
            // No validator is called, so every draft, including one with all properties null,
            // passes.
            return true;
        }
    }
}
