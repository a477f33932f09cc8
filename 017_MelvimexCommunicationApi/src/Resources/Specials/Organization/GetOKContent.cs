/*
 * Describes the 200 reply that lists an organization's specials. The JSON "items" array maps to
 * Items, and Validate returns the verdict of the single array validator on that collection.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization
{
  using System.Collections.Generic;
  using System.Net.Http;
  using Newtonsoft.Json;
	using Melvimex.Communication.Api. Models;
  using Melvimex.Communication.Api.Base;
  
  public class GetOKContent : ResponseContent
  {
    	[JsonProperty("items")]
		public System.Collections.Generic.ICollection<EntityOrganizationSpecial> Items {get;set;}
    		
public bool Validate()
{
			return Items_Validator.Validate(this.Items);
}

public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

  }
} 
