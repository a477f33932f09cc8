/*
 * Maps a claimed-domain record to and from JSON through Newtonsoft property names, and checks it
 * with static per-property validators. Validate covers only the three properties whose attribute
 * keeps nulls in written JSON: Accounts, Domain and Status. It stops at the first one that is
 * rejected.
 */
namespace Melvimex.Communication.Api.Models {
	public class EntityClaimedDomain {
		[Newtonsoft.Json.JsonProperty("accounts")]
		public long Accounts { get; set; }

		[Newtonsoft.Json.JsonProperty("claimedBy", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string ClaimedBy { get; set; }

		[Newtonsoft.Json.JsonProperty("domain")]
		public string Domain { get; set; }

		[Newtonsoft.Json.JsonProperty("externalBusinessAccounts", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long? ExternalBusinessAccounts { get; set; }

		[Newtonsoft.Json.JsonProperty("externalPersonalAccounts", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long? ExternalPersonalAccounts { get; set; }

		[Newtonsoft.Json.JsonProperty("externalPersonalAccountsNotInvited", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long? ExternalPersonalAccountsNotInvited { get; set; }

		[Newtonsoft.Json.JsonProperty("status")]
		[Newtonsoft.Json.JsonConverter(typeof(Base.TolerantStringEnumConverter))]
		public EClaimedDomainStatus Status { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			// The leading true lets each check sit on its own line. Because && short-circuits, a
			// failed Accounts check skips the Domain and Status checks.
			return true
				 && Accounts_Validator.Validate(Accounts)
				 && Domain_Validator.Validate(Domain)
				 && Status_Validator.Validate(Status)
			;
		}

		public static Base.ValidatorNumber Accounts_Validator = new Base.ValidatorNumber(
			null,
			null,
			false,
			null,
			false,
			false
		);

		public static Base.ValidatorString ClaimedBy_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		/// <summary>
		/// The pattern lists only lowercase letters, and its last group starts with a dot, so at
		/// least two labels are needed: "mail.example.com" matches but "localhost" does not. A
		/// label may begin with "xn--".
		/// </summary>
		public static Base.ValidatorString Domain_Validator = new Base.ValidatorString(
			null,
			null,
			"^((xn--)?[a-z0-9][a-z0-9-_]{0,61}[a-z0-9]{0,1})(\\.(xn--)?[a-z0-9][a-z0-9-_]{0,61}[a-z0-9]{0,1})*(\\.(xn--)?([a-z0-9\\-]{1,61}|[a-z0-9-]{1,30}\\.[a-z]{2,}))$",
			false
		);

		/// <summary>
		/// The last argument is true for the three nullable counts and false for Accounts, which
		/// follows which properties ignore nulls in JSON.
		/// </summary>
		public static Base.ValidatorNumber ExternalBusinessAccounts_Validator = new Base.ValidatorNumber(
			null,
			null,
			false,
			null,
			false,
			true
		);

		public static Base.ValidatorNumber ExternalPersonalAccounts_Validator = new Base.ValidatorNumber(
			null,
			null,
			false,
			null,
			false,
			true
		);

		public static Base.ValidatorNumber ExternalPersonalAccountsNotInvited_Validator = new Base.ValidatorNumber(
			null,
			null,
			false,
			null,
			false,
			true
		);

		public static Base.ValidatorBase Status_Validator = new Base.ValidatorBase(true);

	}
}
