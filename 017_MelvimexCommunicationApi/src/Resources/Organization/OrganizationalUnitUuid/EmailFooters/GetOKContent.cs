/*
 * Holds the body of a successful footer GET: a "footers" array of EntityFooter. Validate hands the
 * collection to a static array validator.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.EmailFooters
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("footers")]
        public System.Collections.Generic.ICollection<EntityFooter> Footers { get; set; }

        public bool Validate()
        {
            if (! Footers_Validator.Validate(Footers)) return false;

            return true;
        }

        
             /// <summary>
             /// Static, so a single validator instance serves every GetOKContent.
             /// </summary>
             public static Base.ValidatorArray Footers_Validator
             = new Base.ValidatorArray(null, null, false, true );
        
    }
}
