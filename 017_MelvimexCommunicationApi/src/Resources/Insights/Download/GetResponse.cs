/*
 * Wraps the download reply. For status 200, Content blocks on first access while parsing the body
 * into GetOKContent and caches it. Other statuses give null, as does ContentOK, which casts the
 * same result.
 */
using System.Threading.Tasks;
using System.Net;

namespace Melvimex.Communication.Api.Resources.Insights.Download
{
	using System.Net.Http;

	public class GetResponse : Base.Response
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
						_typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}

				return _typedContent;
			}
		}

        public virtual GetOKContent ContentOK
        {
            get
            {
                return this.Content as GetOKContent;
            }
        }
    }
}
