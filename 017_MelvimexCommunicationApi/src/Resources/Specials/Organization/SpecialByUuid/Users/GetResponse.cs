/*
 * Holds the raw reply of the special-users listing. Content parses a 200 body into GetOKContent
 * once, blocking until done, and caches it; other statuses leave both Content and ContentOK null.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users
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
          // Returning the cached object avoids reading the response body a second time.
          return _typedContent;
        }

        switch (this.StatusCode)
        {
          case HttpStatusCode.OK:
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
