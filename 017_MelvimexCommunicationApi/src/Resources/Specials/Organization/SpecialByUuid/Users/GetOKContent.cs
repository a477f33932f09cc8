/*
 * Describes the 200 reply that lists a special's users. The JSON "users" array maps to Users, and
 * Validate reports the array validator's verdict on that collection.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users
{
  using System.Collections.Generic;
  using System.Net.Http;
  using Newtonsoft.Json;
	using Melvimex.Communication.Api. Models;
  using Melvimex.Communication.Api.Base;
  
  public class GetOKContent : ResponseContent
  {
    	[JsonProperty("users")]
		public System.Collections.Generic.ICollection<EntityOrganizationSpecialUsersResponse> Users {get;set;}
    		
public bool Validate()
{
			return Users_Validator.Validate(this.Users);
}

public static ValidatorArray Users_Validator = new ValidatorArray(null, null, false, true);

  }
} 
