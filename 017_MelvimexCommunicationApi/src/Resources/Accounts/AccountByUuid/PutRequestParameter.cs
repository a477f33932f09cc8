/*
 * Body for editing an account; both fields are nullable and left out of the JSON when null, so
 * only the values set are sent.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.Serialization.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts.AccountByUuid;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;



namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid
{
	public class PutRequestParameter
	{

		/* Validators */
		public static ValidatorBase Active_Validator = new ValidatorBase(false);
		public static ValidatorString FullName_Validator = new ValidatorString(255, default(int?), null, false);

		[JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
		public bool? Active { get; set; }

		[JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
		public string FullName { get; set; }

		/// <summary>
		/// Returns true without consulting the validators, so Put never passes this body to the
		/// client's validation hook.
		/// </summary>
		public bool Validate()
		{
			return true;
		}
	}
}
