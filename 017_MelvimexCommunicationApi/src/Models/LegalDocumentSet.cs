/*
 * Groups the legal documents that apply to one account type and language from an effective date,
 * with an optional acceptance time and invitee flag. Validate short-circuits through the account
 * type, document collection, effective date, id and language checks, in that order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class LegalDocumentSet
    {
        /// <summary>
        /// With NullValueHandling.Ignore, a null AcceptedAt is left out of the written JSON, and a
        /// JSON null leaves the property at its default of null.
        /// </summary>
        [JsonProperty("acceptedAt", NullValueHandling = NullValueHandling.Ignore)]
        public System.DateTimeOffset? AcceptedAt { get; set; }

        [JsonProperty("accountType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EAccountType AccountType { get; set; }

        [JsonProperty("documents")]
        public ICollection<LegalDocument> Documents { get; set; }

        /// <summary>
        /// Effective is non-nullable, so if the JSON omits it the property stays
        /// default(DateTimeOffset) rather than null.
        /// </summary>
        [JsonProperty("effective")]
        public System.DateTimeOffset Effective { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("invitee", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Invitee { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        public static ValidatorBase AcceptedAt_Validator = new ValidatorBase(false);
        public static ValidatorBase AccountType_Validator = new ValidatorBase(true);
        public static ValidatorArray Documents_Validator = new ValidatorArray(null, 1, false, true);
        public static ValidatorBase Effective_Validator = new ValidatorBase(true);
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase Invitee_Validator = new ValidatorBase(false);
        /// <summary>
        /// Allows exactly two or three lowercase letters: "en" and "deu" pass, while "EN" and
        /// "en-US" fail.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, @"^[a-z]{2,3}$", true);

        public bool Validate()
        {
            return 
                AccountType_Validator.Validate(AccountType)
                && Documents_Validator.Validate(Documents)
                && Effective_Validator.Validate(Effective)
                && Id_Validator.Validate(Id)
                && Language_Validator.Validate(Language);
        }
    }
}
