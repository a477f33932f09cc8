namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation
{
    /// <summary>
    /// Contentbody for the Put operation
    /// </summary>
    public class PutRequestParameter
    {
        #region Properties

        /// <summary>
        /// The id of the message form definition to use
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("messageDefinition")]
        public string MessageDefinition { get; set; }
        
        /// <summary>
        /// user_information
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("data")]
        public Melvimex.Communication.Api.Models.EntityMessageData Data { get; set; }

        #endregion // Properties

        #region Supporting functions

        /// <summary>
        /// Validate the body content
        /// </summary>
        public bool Validate()
        {
            // Both fields are checked in order; the first failure stops the check.
            return MessageDefinition_Validator.Validate(MessageDefinition) 
                && Data_Validator.Validate(Data);
        }

        #endregion // Supporting functions

        /// <summary>
        /// Shared static validators used by Validate before a Put when a validation handler is set.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString MessageDefinition_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorBase Data_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
    }
}
