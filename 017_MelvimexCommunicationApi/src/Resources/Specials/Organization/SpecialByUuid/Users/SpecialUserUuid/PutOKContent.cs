/*
 * Describes the 200 reply to updating a special user. It has the same fields as the single-user
 * lookup: id, email, name, a role object, and a status read through TolerantStringEnumConverter.
 * Validate combines its five validators with a short-circuit AND.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid
{
  using System.Net.Http;
  using Newtonsoft.Json;
	using Melvimex.Communication.Api. Models;
  using Melvimex.Communication.Api.Base;
  
  public class PutOKContent : ResponseContent
  {
    	[JsonProperty("id")]
		public string Id {get;set;}
    		
		[JsonProperty("email")]
		public string Email {get;set;}
    		
		[JsonProperty("name")]
		public string Name {get;set;}
    		
		[JsonProperty("role")]
		public EntitySpecialRole Role {get;set;}
    		
		/// <summary>
		/// Status is converted through TolerantStringEnumConverter rather than the default enum
		/// handling.
		/// </summary>
		[JsonProperty("status")]
[JsonConverter(typeof(TolerantStringEnumConverter))]
		public ESpecialUserStatusType Status {get;set;}
    		
public bool Validate()
{
			return Id_Validator.Validate(this.Id)
			&& Email_Validator.Validate(this.Email)
			&& Name_Validator.Validate(this.Name)
			&& Role_Validator.Validate(this.Role)
			&& Status_Validator.Validate(this.Status);
}

public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);
public static ValidatorBase Role_Validator = new ValidatorBase(true);
public static ValidatorBase Status_Validator = new ValidatorBase(true);

  }
} 
