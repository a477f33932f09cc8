/*
 * Models the same shape as the contacts-level listing: a paged set of contact items, and a wrapper
 * that lazily deserializes a 200 body into it. Because these types live in the Personal namespace,
 * its GetOKContent and GetResponse are separate types from the contacts-level ones.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Contacts.Personal
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
        public System.Collections.Generic.ICollection<ContactResponse> Items { get; set; }

        [JsonProperty("pagination")]
        public CommonPagination Pagination { get; set; }

        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);
        public static ValidatorBase Pagination_Validator = new ValidatorBase(true);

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
				// Once a non-null instance is cached, it is returned without reading RawContent
				// again, so a successful body is parsed only once.
				if (_typedContent != null)
					return _typedContent;
				if (StatusCode == HttpStatusCode.OK)
					_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
				return _typedContent;
			}
		}

		public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
	}
}
