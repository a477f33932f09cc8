/*
 * Body of a successful support-contacts GET, with four optional fields. Fields missing from the
 * JSON stay null, and NullValueHandling.Ignore leaves null fields out when serializing. Validate
 * returns true for every instance, whatever the property values. A static validator is declared
 * for each field.
 */
using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.GuestPortal.SupportContacts
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("canNotifySender", NullValueHandling = NullValueHandling.Ignore)]
        public bool? CanNotifySender { get; set; }
        [JsonProperty("phonenumber", NullValueHandling = NullValueHandling.Ignore)]
        public string Phonenumber { get; set; }
        [JsonProperty("url", NullValueHandling = NullValueHandling.Ignore)]
        public string Url { get; set; }
        [JsonProperty("emailContact", NullValueHandling = NullValueHandling.Ignore)]
        public string EmailContact { get; set; }

        public bool Validate()
        {
            return true;
        }

        
             public static Base.ValidatorBase CanNotifySender_Validator
             = new Base.ValidatorBase(false );
        
        
             public static Base.ValidatorString Phonenumber_Validator
             = new Base.ValidatorString(255, null, null, false );
        
        
             public static Base.ValidatorString Url_Validator
             = new Base.ValidatorString(null, null, null, false );
        
        
             public static Base.ValidatorString EmailContact_Validator
             = new Base.ValidatorString(255, null, "^([\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", false );
        
    }
}
