/*
 * JSON body for inviting a user to a special. Email and role are always written, while a null name
 * or message is left out of the serialized object. Validate checks only Email and Role, stopping
 * at the first failure.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users
{
  using System.Net.Http;
  using Newtonsoft.Json;
	using Melvimex.Communication.Api. Models;
  using Melvimex.Communication.Api.Base;
  
  public class PostRequestParameter
  {
    	[JsonProperty("email")]
		public string Email {get;set;}
    		
		[JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
		public string Name {get;set;}
    		
		[JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
		public string Message {get;set;}
    		
		[JsonProperty("role")]
		public string Role {get;set;}
    		
public bool Validate()
{
			return Email_Validator.Validate(this.Email)
			&& Role_Validator.Validate(this.Role);
}

public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, false);
public static ValidatorString Message_Validator = new ValidatorString(1024, null, null, false);
public static ValidatorString Role_Validator = new ValidatorString(null, null, null, true);

  }
} 
