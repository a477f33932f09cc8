/*
 * Models the contacts list response: a page of contact items plus a pagination block. The response
 * wrapper turns the raw body into that model only for a 200 status and caches the result after the
 * first successful read.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Contacts
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
        public System.Collections.Generic.ICollection<ContactResponse> Items { get; set; }

        [JsonProperty("pagination")]
        public CommonPagination Pagination { get; set; }

        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);
        public static ValidatorBase Pagination_Validator = new ValidatorBase(true);

        /// <summary>
        /// Returns true only when both the items collection and the pagination object pass their
        /// static validators.
        /// </summary>
        public bool Validate()
        {
            return 
              ((ValidatorBase)Items_Validator).Validate(this.Items) &&
              Pagination_Validator.Validate(this.Pagination);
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
				// Any other status leaves the value null, so ContentOK is null too; the read
				// blocks the calling thread until the body is deserialized.
				if (StatusCode == HttpStatusCode.OK)
					_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
				return _typedContent;
			}
		}

		public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
	}
}
