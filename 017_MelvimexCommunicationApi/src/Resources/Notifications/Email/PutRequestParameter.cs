/*
 * Request body for updating the email setting. It is serialized under its JsonProperty name and
 * checked by Validate, which Put calls only when the client has a validation-error handler.
 */
namespace Melvimex.Communication.Api.Resources.Notifications.Email
{
    using System = global::System;
    using Newtonsoft = global::Newtonsoft;


    public class PutRequestParameter
    {
        [Newtonsoft.Json.JsonProperty("sendNotificationsDefault")]
        public bool SendNotificationsDefault { get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorBase SendNotificationsDefault_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        
        public bool Validate()
        {
    
            return SendNotificationsDefault_Validator.Validate(SendNotificationsDefault);
        }
    }
}
