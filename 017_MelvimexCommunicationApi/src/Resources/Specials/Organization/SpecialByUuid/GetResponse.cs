/*
 * Wraps the raw reply for one organization special. On the first read of Content, a 200 body is
 * parsed into GetOKContent and cached, so the body is read only once; any other status gives null.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid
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
            _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(continueOnCapturedContext:false).GetAwaiter().GetResult();
            break;
        }

        return _typedContent;
      }
    }
		/// <summary>
		/// Uses an as cast, so it returns null whenever Content is null.
		/// </summary>
		public virtual GetOKContent ContentOK
		{
			get
			{
				return Content as GetOKContent;
			}
		}

  }
} 
