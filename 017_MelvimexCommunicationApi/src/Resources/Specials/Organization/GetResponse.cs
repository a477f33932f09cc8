/*
 * Wraps the raw reply of the organization specials listing. On the first read of Content, a 200
 * body is parsed into GetOKContent and cached; any other status yields null.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization
{
  using System.Net;
  using System.Net.Http;
  using System.Threading.Tasks;
  
  using Melvimex.Communication.Api.Base;

  public class GetResponse : Response
  {
    private ResponseContent _typedContent;
    public override ResponseContent Content
    {
      get
      {
        if (_typedContent != null)
        {
          return _typedContent;
        }

        switch (this.StatusCode)
        {
          case HttpStatusCode.OK:
            // Blocks the calling thread until the body has been read and parsed.
            _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(continueOnCapturedContext:false).GetAwaiter().GetResult();
            break;
        }

        return _typedContent;
      }
    }
		public virtual GetOKContent ContentOK
		{
			get
			{
				return Content as GetOKContent;
			}
		}

  }
} 
