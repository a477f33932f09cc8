/*
 * Groups the geo endpoints under one object. The constructor builds the countries, languages and
 * phone-number resources over the same ApiClient it keeps, so they all use one client and one
 * token. Url gives the fixed relative path "geo" that their paths extend.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Geo
{
	public class GeoResourceType
	{
		private readonly ApiClient proxy;
		
		public Countries.CountriesResourceType Countries { get; private set; }
		public Languages.LanguagesResourceType Languages { get; private set; }
		public Phonenumbers.PhonenumbersResourceType Phonenumbers { get; private set; }

		internal GeoResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.Countries = new Countries.CountriesResourceType(proxy);
			this.Languages = new Languages.LanguagesResourceType(proxy);
			this.Phonenumbers = new Phonenumbers.PhonenumbersResourceType(proxy);
		}
		
		public string Url
		{
			get
			{
				var path = "geo";
				
				return path;
			}
		}
	}
}
