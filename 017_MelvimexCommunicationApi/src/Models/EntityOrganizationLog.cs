/*
 * Records one organization log entry: category code and label, description, actor, timestamp and
 * remote address. Validate checks all six, with the actor matched against an e-mail-shaped
 * pattern.
 */
using System;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityOrganizationLog
    {
        [JsonProperty("category")]
        public string Category {get; set;}

        [JsonProperty("categoryLabel")]
        public string CategoryLabel {get; set;}

        [JsonProperty("description")]
        public string Description {get; set;}

        [JsonProperty("actor")]
        public string Actor {get; set;}

        /// <summary>
        /// This is a value type, so a missing "date" becomes default(DateTimeOffset).
        /// </summary>
        [JsonProperty("date")]
        public DateTimeOffset Date {get; set;}

        [JsonProperty("remoteAddress")]
        public string RemoteAddress {get; set;}

        public static ValidatorString Category_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString CategoryLabel_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Description_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Actor_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);

        public static ValidatorBase Date_Validator = new ValidatorBase(true);

        public static ValidatorString RemoteAddress_Validator = new ValidatorString(null, null, null, true);

        public bool Validate()
        {
            return Category_Validator.Validate(Category)
                && CategoryLabel_Validator.Validate(CategoryLabel)
                && Description_Validator.Validate(Description)
                && Actor_Validator.Validate(Actor)
                && Date_Validator.Validate(Date)
                && RemoteAddress_Validator.Validate(RemoteAddress);
        }
    }
}
