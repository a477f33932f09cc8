/*
 * Holds the SAML login response and turns it into a form-encoded body for the Topicus SSO POST.
 */
namespace Melvimex.Communication.Api.Resources.Sso.Topicus
{
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Base;

	/// <summary>
	/// Parameters of POST Validate
	/// </summary>
	public class PostRequestParameter
	{
		/// <summary>
		/// Response from the SAML Login
		/// </summary>
		public string SAMLResponse { get; set; }

		public System.Net.Http.FormUrlEncodedContent CreateFormUrlEncoded()
		{
			var values = new Dictionary<string, string>
			{
				{ "SAMLResponse", ApiClient.GetAsString(this.SAMLResponse) }
				
			};
			// Entries whose converted value is null, empty or whitespace are dropped, so an empty
			// SAMLResponse yields an empty form.
			return new System.Net.Http.FormUrlEncodedContent(values.Where(s => !string.IsNullOrWhiteSpace(s.Value)).ToDictionary(s => s.Key, s => s.Value));
		}
	}
}
