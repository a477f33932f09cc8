/*
 * Carries one account's email, full name and message counts. Validate checks them in declaration
 * order and stops at the first failing field, because && short-circuits.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityStatsAccount
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("messagesSent")]
        public long MessagesSent { get; set; }

        [JsonProperty("messagesSentTrend")]
        public long MessagesSentTrend { get; set; }

        public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$", true);
        public static ValidatorString FullName_Validator = new ValidatorString(null, null, null, true);
        /// <summary>
        /// The validators are public static fields, so a single instance of each is shared by every
        /// EntityStatsAccount.
        /// </summary>
        public static ValidatorNumber MessagesSent_Validator = new ValidatorNumber(null, null, false, null, false, true);
        public static ValidatorNumber MessagesSentTrend_Validator = new ValidatorNumber(null, null, false, null, false, true);

        public bool Validate()
        {
            return
                Email_Validator.Validate(Email)
                && FullName_Validator.Validate(FullName)
                && MessagesSent_Validator.Validate(MessagesSent)
                && MessagesSentTrend_Validator.Validate(MessagesSentTrend);
        }
    }
}
