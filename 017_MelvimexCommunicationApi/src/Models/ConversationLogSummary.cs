#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>The summary for the conversation log events</summary>
    public class ConversationLogSummary 
    {
        /// <summary>The email of the participant, if the participant is not a melvimex app message</summary>
        [JsonProperty("participant")]
        public string Participant { get; set; }

        /// <summary>If the message is end to end encrypted</summary>
        [JsonProperty("decrypted")]
        public bool Decrypted { get; set; }

        #region Validators
        public static ValidatorString Participant_Validator = new ValidatorString(255, null, @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$", true);

        /// <summary>
        /// Decrypted is a bool and defaults to false when its key is missing from the JSON.
        /// </summary>
        public static ValidatorBase Decrypted_Validator = new ValidatorBase(true);
        public bool Validate()
        {
            // The checks use &&, so a failing Participant means Decrypted is not checked.
            return Participant_Validator.Validate(this.Participant) && Decrypted_Validator.Validate(Decrypted);
        }
        #endregion
    }
}
#pragma warning restore 1591
