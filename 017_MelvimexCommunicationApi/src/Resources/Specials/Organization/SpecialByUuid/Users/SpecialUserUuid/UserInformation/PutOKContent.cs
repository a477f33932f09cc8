/*
 * Carries the 200 OK body returned after setting a user's special information. Its shape matches
 * the GET reply: a message definition plus the stored message response, each checked by a static
 * validator.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid.UserInformation
{
    /// <summary>
    /// OK
    /// </summary>
    public class PutOKContent: Melvimex.Communication.Api.Base.ResponseContent
    {
        #region Properties

        /// <summary>
        /// user_information_def
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("userInformation")]
        public Melvimex.Communication.Api.Models.MessageDefinition UserInformation { get; set; }
        
        /// <summary>
        /// user_information
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("userInformationData")]
        public Melvimex.Communication.Api.Models.EntityMessageResponse UserInformationData { get; set; }

        #endregion // Properties

        #region Supporting functions

        /// <summary>
        /// Validate Content
        /// </summary>
        public bool Validate()
        {
            // Short-circuit order: UserInformation is checked first; UserInformationData is
            // skipped when the first check fails.
            return UserInformation_Validator.Validate(UserInformation) 
                && UserInformationData_Validator.Validate(UserInformationData);
        }

        #endregion // Supporting functions

        /// <summary>
        /// Static and reassignable, so one validator serves all PutOKContent instances and changing
        /// it affects each of them.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase UserInformation_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorBase UserInformationData_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
    }
}
