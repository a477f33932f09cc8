/*
 * Turns a SAML response into form fields for the consumer POST, keeping only entries whose string
 * form is not blank.
 */
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.Consumer
{
	public class PostRequestParameter
	{
		///<summary>
		///SAML Response
		///</summary>
		public string SAMLResponse { get; set; }
		
		public FormUrlEncodedContent CreateFormUrlEncoded()
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "SAMLResponse", ApiClient.GetAsString(this.SAMLResponse) },
			};
			// When SAMLResponse is null, or GetAsString yields whitespace, the dictionary ends up
			// empty and so does the form body.
			var filteredParameters = parameters.Where(s => !string.IsNullOrWhiteSpace(s.Value))
			                                        .ToDictionary(s => s.Key, s => s.Value);
			return new FormUrlEncodedContent(filteredParameters);
		}
	}
}
