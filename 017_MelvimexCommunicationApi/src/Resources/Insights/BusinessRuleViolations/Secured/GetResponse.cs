/*
 * Wraps the secured-violations reply. Content parses the body into GetOKContent only for status
 * 200, blocking on first access and caching the object. Other statuses give null, as does
 * ContentOK, which casts that result.
 */
using System.Threading.Tasks;
using System.Net;

namespace Melvimex.Communication.Api.Resources.Insights.BusinessRuleViolations.Secured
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
