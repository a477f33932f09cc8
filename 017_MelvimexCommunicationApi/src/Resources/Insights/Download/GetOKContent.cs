/*
 * Body of a successful download request: a token string and its expiration time. Validate checks
 * the token against a pattern and the time through a base validator.
 */
using System;

namespace Melvimex.Communication.Api.Resources.Insights.Download
{
	using Newtonsoft.Json;

	public class GetOKContent : Base.ResponseContent
	{
		[JsonProperty(PropertyName = "token")]
		public string Token { get; set; }

		[JsonProperty(PropertyName = "expirationTime")]
		public DateTimeOffset ExpirationTime { get; set; }



		public bool Validate()
		{
			return true
				&& Token_Validator.Validate(Token)
				&& ExpirationTime_Validator.Validate(ExpirationTime)
				;
		}
		/// <summary>
		/// Both alternatives in the pattern are anchored with ^ and $, so under regex matching the
		/// whole token must fit one of them.
		/// </summary>
		public static Base.ValidatorString Token_Validator = new Base.ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", false);
		public static Base.ValidatorBase ExpirationTime_Validator = new Base.ValidatorBase(false);
	}
}
