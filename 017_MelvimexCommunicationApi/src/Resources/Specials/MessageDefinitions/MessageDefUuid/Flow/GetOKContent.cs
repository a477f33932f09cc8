namespace Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid.Flow
{
    /// <summary>
    /// OK
    /// </summary>
    public class GetOKContent: Melvimex.Communication.Api.Base.ResponseContent
    {
        #region Properties

        /// <summary>
        /// True if senders are allowed to add a normal reply (from their account) to a 'restricted' message.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("allowNormalReply")]
        public bool AllowNormalReply { get; set; }
        
        /// <summary>
        /// True if senders can reply by using a quote (choices/input) that was predefined by the publicist of the message definition.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("allowQuote")]
        public bool AllowQuote { get; set; }
        
        /// <summary>
        /// True if senders are able to add new recipients to the conversation, these recipients are visible to other participants and the current message must not be marked as 'restricted' for this to work.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("allowAddAnyRecipient")]
        public bool AllowAddAnyRecipient { get; set; }
        
        /// <summary>
        /// The addresses the participants are allowed to add to the conversation (visible to all participants), if 'allow_add_any_recipient' is true the allowed_add_recipients should be empty.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("allowedAddRecipients", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<string> AllowedAddRecipients { get; set; }
        
        /// <summary>
        /// Special ID of the publicist of the message definition.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("specialId")]
        public string SpecialId { get; set; }
        
        /// <summary>
        /// The message definitions this message definition can lead to.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("responses")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.MessageDefinition> Responses { get; set; }

        #endregion // Properties

        #region Supporting functions

        /// <summary>
        /// Validate Content
        /// </summary>
        public bool Validate()
        {
            // AllowedAddRecipients is not part of this check; a missing list is left null because
            // nulls are ignored on it.
            return AllowNormalReply_Validator.Validate(AllowNormalReply) 
                && AllowQuote_Validator.Validate(AllowQuote) 
                && AllowAddAnyRecipient_Validator.Validate(AllowAddAnyRecipient) 
                && SpecialId_Validator.Validate(SpecialId) 
                && Responses_Validator.Validate(Responses);
        }

        #endregion // Supporting functions

        public static Melvimex.Communication.Api.Base.ValidatorBase AllowNormalReply_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorBase AllowQuote_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorBase AllowAddAnyRecipient_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        /// <summary>
        /// Has a validator but Validate never calls it.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorArray AllowedAddRecipients_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
        public static Melvimex.Communication.Api.Base.ValidatorString SpecialId_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorArray Responses_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
    }
}
