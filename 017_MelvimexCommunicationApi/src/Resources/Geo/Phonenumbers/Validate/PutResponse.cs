/*
 * Wraps the reply to the phone-number check. On first access with status 200, Content blocks while
 * parsing the body into PutOKContent and caches it. Other statuses give null, and ContentOK
 * returns the same result cast to PutOKContent.
 */
using System.Threading.Tasks;
using System.Net;

namespace Melvimex.Communication.Api.Resources.Geo.Phonenumbers.Validate
{
	using System.Net.Http;

	public class PutResponse : Base.Response
	{
		private Base.ResponseContent _typedContent;
		public override Base.ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
					return _typedContent;

				switch (StatusCode)
				{
					case HttpStatusCode.OK:
						_typedContent = this.RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}

				return _typedContent;
			}
		}

        public virtual PutOKContent ContentOK
        {
            get
            {
                return this.Content as PutOKContent;
            }
        }
    }
}
