/*
 * Keeps the shared ApiClient for the phone-number validation endpoint and reports its fixed
 * relative path, which extends "geo/phonenumbers".
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Geo.Phonenumbers.Validate
{
	public class ValidateResourceType
	{
		private readonly ApiClient proxy;
		

		internal ValidateResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		
		public string Url
		{
			get
			{
				var path = "geo/phonenumbers/validate";
				
				return path;
			}
		}
	}
}
