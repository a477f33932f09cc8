using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Specials.SpecialByUuid.UserInformation
{
    public class GetOKContent : ResponseContent
    {
        ///<summary>
        ///Message definition that must be filled in during the flowInitation;
        ///</summary>
        [JsonProperty("userInformation")]
        public MessageDefinition UserInformation { get; set; }
        
        public static ValidatorBase UserInformation_Validator = new ValidatorBase(true);
        ///<summary>
        ///Message data containing values needed for the flowInitiation.
        ///</summary>
        [JsonProperty("userInformationData")]
        public EntityMessageResponse UserInformationData { get; set; }
        
        public static ValidatorBase UserInformationData_Validator = new ValidatorBase(true);
        
        public bool Validate()
        {
            // Both parts are required; Validate is false if either one is null.
            return UserInformation_Validator.Validate(UserInformation) && UserInformationData_Validator.Validate(UserInformationData);
        }
    }
}
