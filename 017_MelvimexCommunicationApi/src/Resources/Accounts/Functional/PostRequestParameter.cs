/*
 * Body for creating a functional account: the email and full name are always written to JSON, even
 * when null, and both are checked by Validate.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.Serialization.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;



namespace Melvimex.Communication.Api.Resources.Accounts.Functional
{
	public class PostRequestParameter
	{

		/* Validators */
		public static ValidatorString Email_Validator = new ValidatorString(255, default(int?), "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
		public static ValidatorString FullName_Validator = new ValidatorString(255, default(int?), null, true);

		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("fullName")]
		public string FullName { get; set; }

		/// <summary>
		/// Both checks must pass, and a failed email check skips the name check;
		/// FunctionalResourceType.Post reports a false result to the client's validation hook but
		/// still sends the body.
		/// </summary>
		public bool Validate()
		{
			return Email_Validator.Validate(Email)
				&& FullName_Validator.Validate(FullName);
		}
	}
}
