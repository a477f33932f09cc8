/*
 * Describes the 200 reply for one special: id, name, optional description and additional info, and
 * its roles. Validate combines the Id, Name and Roles validators with a short-circuit AND, so it
 * returns false at the first one that rejects.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid
{
  using System.Collections.Generic;
  using System.Net.Http;
  using Newtonsoft.Json;
	using Melvimex.Communication.Api. Models;
  using Melvimex.Communication.Api.Base;
  
  public class GetOKContent : ResponseContent
  {
    	[JsonProperty("id")]
		public string Id {get;set;}
    		
		[JsonProperty("name")]
		public string Name {get;set;}
    		
		/// <summary>
		/// NullValueHandling.Ignore makes Json.NET skip a JSON null here, leaving the property
		/// unset.
		/// </summary>
		[JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
		public string Description {get;set;}
    		
		[JsonProperty("additionalInfo", NullValueHandling = NullValueHandling.Ignore)]
		public string AdditionalInfo {get;set;}
    		
		[JsonProperty("roles")]
		public System.Collections.Generic.ICollection<EntitySpecialRole> Roles {get;set;}
    		
public bool Validate()
{
			// Checks run left to right; if the Id check fails, Name and Roles are never examined.
			return Id_Validator.Validate(this.Id)
			&& Name_Validator.Validate(this.Name)
			&& Roles_Validator.Validate(this.Roles);
}

public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
/// <summary>
/// Built with 255 and 1, unlike Id_Validator, which passes no numeric arguments.
/// </summary>
public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);
public static ValidatorString Description_Validator = new ValidatorString(2550, 1, null, false);
public static ValidatorString AdditionalInfo_Validator = new ValidatorString(2550, 1, null, false);
public static ValidatorArray Roles_Validator = new ValidatorArray(null, null, false, true);

  }
} 
