/*
 * Search results arrive under "results" with no pagination block. The wrapper deserializes them
 * only for a 200 status and keeps the first non-null result.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Contacts.Search
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("results")]
        public System.Collections.Generic.ICollection<ContactResponse> Results { get; set; }

        public static ValidatorArray Results_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Passes when the results collection satisfies its array validator.
        /// </summary>
        public bool Validate()
        {
            return 
              ((ValidatorBase)Results_Validator).Validate(this.Results);
        }
	}

	public class GetResponse : Response
	{
		private ResponseContent _typedContent;
		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
					return _typedContent;
				// This waits synchronously on the async read, so any stream or deserialization
				// error surfaces from the Content getter itself.
				if (StatusCode == HttpStatusCode.OK)
					_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
				return _typedContent;
			}
		}

		public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
	}
}
