/*
 * Wraps the content-download reply. For status 200, Content returns an empty GetOKContent without
 * reading the body, leaving it in RawContent for the caller. Other statuses give null.
 */
using System.Threading.Tasks;
using System.Net;

namespace Melvimex.Communication.Api.Resources.Insights.Download.Content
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
						_typedContent = new GetOKContent();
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
