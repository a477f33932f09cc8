/*
 * JSON body for updating a special user. Name and message are omitted when null, while
 * resendInvite and role are always written; a null role is written as JSON null. Validate checks
 * only ResendInvite and Role, stopping at the first failure.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid
{
  using System.Net.Http;
  using Newtonsoft.Json;
	using Melvimex.Communication.Api. Models;
  using Melvimex.Communication.Api.Base;
  
  public class PutRequestParameter
  {
    	[JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
		public string Name {get;set;}
    		
		[JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
		public string Message {get;set;}
    		
		/// <summary>
		/// A bool, so leaving it unset sends false.
		/// </summary>
		[JsonProperty("resendInvite")]
		public bool ResendInvite {get;set;}
    		
		[JsonProperty("role")]
		public string Role {get;set;}
    		
public bool Validate()
{
			return ResendInvite_Validator.Validate(this.ResendInvite)
			&& Role_Validator.Validate(this.Role);
}

public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, false);
public static ValidatorString Message_Validator = new ValidatorString(1024, null, null, false);
public static ValidatorBase ResendInvite_Validator = new ValidatorBase(true);
public static ValidatorString Role_Validator = new ValidatorString(null, null, null, true);

  }
} 
