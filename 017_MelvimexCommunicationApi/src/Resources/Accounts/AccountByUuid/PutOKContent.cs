/*
 * Body returned after a successful account edit, with the same fields as the account read;
 * Json.NET fills the properties, and Validate checks active, email and id through validators
 * shared by all instances.
 */
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts.AccountByUuid;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;



namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid
{
	public class PutOKContent : ResponseContent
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

		/// <summary>
		/// Email and Id carry no null-handling setting, so a null value is written as JSON null,
		/// unlike the optional fields.
		/// </summary>
		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
		public string FullName { get; set; }

		[JsonProperty("functions", NullValueHandling = NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<FunctionEntity> Functions { get; set; }

		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("organizationalUnitName", NullValueHandling = NullValueHandling.Ignore)]
		public string OrganizationalUnitName { get; set; }

		[JsonProperty("adminRoles", NullValueHandling = NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<AdminRole> AdminRoles { get; set; }

		/// <summary>
		/// Evaluation stops at the first false, so a bad email means the id check never runs.
		/// </summary>
		public bool Validate()
		{
			return Active_Validator.Validate(Active)
				&& Email_Validator.Validate(Email)
				&& Id_Validator.Validate(Id);
		}
	}
}
