/*
 * JSON body of a successful email-setting read: one flag, checked by a shared validator.
 */
namespace Melvimex.Communication.Api.Resources.Notifications.Email
{
    using System = global::System;
    using Newtonsoft = global::Newtonsoft;


    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// Json.NET leaves this false when the member is absent from the JSON.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sendNotificationsDefault")]
        public bool SendNotificationsDefault { get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorBase SendNotificationsDefault_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        
        public bool Validate()
        {
    
            return SendNotificationsDefault_Validator.Validate(SendNotificationsDefault);
        }
    }
}
