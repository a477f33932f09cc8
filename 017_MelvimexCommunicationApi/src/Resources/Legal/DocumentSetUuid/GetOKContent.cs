/*
 * Holds the 200 body of a single legal document set, mapped from JSON by Json.NET attributes.
 * Validate checks five of the seven properties in declaration order with the static validators
 * below and stops at the first rejection. AcceptedAt and Invitee are not checked there.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Legal.DocumentSetUuid
{
    /// <summary>
    /// Status: 200
    /// </summary>
    public class GetOKContent : ResponseContent
    {
		[JsonProperty("acceptedAt", NullValueHandling = NullValueHandling.Ignore)]
	    public DateTimeOffset? AcceptedAt { get; set; }
		[JsonProperty("accountType")]
		[JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
		public EAccountType AccountType { get; set; }
		[JsonProperty("documents")]
		public ICollection<LegalDocument> Documents { get; set; }
		[JsonProperty("effective")]
		public DateTimeOffset Effective { get; set; }
		[JsonProperty("id")]
		public string Id { get; set; }
		[JsonProperty("invitee", NullValueHandling = NullValueHandling.Ignore)]
	    public bool? Invitee { get; set; }
		[JsonProperty("language")]
		public string Language { get; set; }

	    public bool Validate()
		{

		    if (AccountType_Validator.Validate(AccountType) == false) return false;
		    if (Documents_Validator.Validate(Documents) == false) return false;
		    if (Effective_Validator.Validate(Effective) == false) return false;
		    if (Id_Validator.Validate(Id) == false) return false;
		    if (Language_Validator.Validate(Language) == false) return false;
		    return true;
		}

		#region static validators
		public static ValidatorBase AcceptedAt_Validator = new ValidatorBase(false);
		    public static ValidatorBase AccountType_Validator = new ValidatorBase(true);
		    public static ValidatorArray Documents_Validator = new ValidatorArray(null, 1, true, true);
		    public static ValidatorBase Effective_Validator = new ValidatorBase(true);
		    public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
		    public static ValidatorBase Invitee_Validator = new ValidatorBase(false);
		    /// <summary>
		    /// The pattern accepts only two or three lowercase ASCII letters: "en" and "deu" match,
		    /// while "EN" and "en-US" do not.
		    /// </summary>
		    public static ValidatorString Language_Validator = new ValidatorString(null, null, "^[a-z]{2,3}$", true);
		    #endregion
    }
} // end namespace
