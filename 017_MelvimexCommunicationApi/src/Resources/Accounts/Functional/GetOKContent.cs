/*
 * Listing reply: "items" maps to a collection of EntityAccountOrInvite, and Validate runs the
 * array validator on it.
 */
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts.Functional;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;



namespace Melvimex.Communication.Api.Resources.Accounts.Functional
{
	public class GetOKContent : ResponseContent
	{

		/* Validators */
		public static ValidatorArray Items_Validator = new ValidatorArray(default(int?), default(int?), false, true);

		/// <summary>
		/// Mapped without null handling, so a reply without "items" leaves this property null.
		/// </summary>
		[JsonProperty("items")]
		public System.Collections.Generic.ICollection<EntityAccountOrInvite> Items { get; set; }

		public bool Validate()
		{
			return Items_Validator.Validate(Items);
		}
	}
}
