/*
 * Record returned by a successful functional-account POST; it has the same fields and checks as
 * the single-account read, is filled by Json.NET, and is checked by Validate on active, email and
 * id.
 */
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts.Functional;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;



namespace Melvimex.Communication.Api.Resources.Accounts.Functional
{
	public class PostOKContent : ResponseContent
	{

		/* Validators */
		public static ValidatorBase Active_Validator = new ValidatorBase(true);
		public static ValidatorString Email_Validator = new ValidatorString(255, default(int?), "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
		public static ValidatorString FullName_Validator = new ValidatorString(255, default(int?), null, false);
		public static ValidatorArray Functions_Validator = new ValidatorArray(default(int?), default(int?), false, false);
		public static ValidatorString Id_Validator = new ValidatorString(default(int?), default(int?), null, true);
		public static ValidatorString OrganizationalUnitName_Validator = new ValidatorString(255, default(int?), null, false);
		public static ValidatorArray AdminRoles_Validator = new ValidatorArray(default(int?), default(int?), false, false);

		[JsonProperty("active")]
		public bool Active { get; set; }

		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
		public string FullName { get; set; }

		/// <summary>
		/// A null Functions or AdminRoles is left out when this object is serialized.
		/// </summary>
		[JsonProperty("functions", NullValueHandling = NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<FunctionEntity> Functions { get; set; }

		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("organizationalUnitName", NullValueHandling = NullValueHandling.Ignore)]
		public string OrganizationalUnitName { get; set; }

		[JsonProperty("adminRoles", NullValueHandling = NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<AdminRole> AdminRoles { get; set; }

		/// <summary>
		/// Short-circuits: the email check runs only if the active check passes, and the id check
		/// only if both earlier checks pass.
		/// </summary>
		public bool Validate()
		{
			return Active_Validator.Validate(Active)
				&& Email_Validator.Validate(Email)
				&& Id_Validator.Validate(Id);
		}
	}
}
