/*
 * Body for a support-contacts PATCH. Because of NullValueHandling.Ignore, only non-null properties
 * are serialized: setting just CanNotifySender to false sends {"canNotifySender":false}, and the
 * other fields are left out. Validate returns true for every instance, so a validation handler on
 * the client is never called for this body. Each field still has a static validator.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.GuestPortal.SupportContacts
{
    public class PatchRequestParameter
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
        
        
             /// <summary>
             /// The local part is one or more dot-separated runs of letters, digits or listed
             /// symbols, followed by "@" and a domain containing at least one dot.
             /// </summary>
             public static Base.ValidatorString EmailContact_Validator
             = new Base.ValidatorString(255, null, "^([\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", false );
        
    }
}
