namespace Melvimex.Communication.Api.Resources.Sso.Topicus.Link
{
    using Newtonsoft.Json;
    using Base;
    using Models;

    /// <summary>
	/// Parameters of POST Validate
	/// </summary>
	public class PostRequestParameter
	{
		/// <summary>
		/// JWT Assertion Token containing the Org ID, Org Info and Subject (Email) of the SAML user
		/// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

		/// <summary>
		/// Shared static validator; the token must match one of the two regex alternatives.
		/// </summary>
		public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);

		/// <summary>
		/// Boolean result only; callers decide whether to act on it.
		/// </summary>
		public bool Validate()
        {
            bool ok = true;
            ok &= Token_Validator.Validate(this.Token);
			return ok;
        }
	}
}
