/*
 * Reads the raw HTTP body of this GET reply into a typed object the first time Content is asked
 * for, and keeps that object so later reads reuse it instead of reading the body again.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid
{
  using System.Net;
  using System.Net.Http;
  using System.Threading.Tasks;
  
  using Melvimex.Communication.Api.Base;

  public partial class GetResponse : Response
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

        // Only a 200 status is parsed, so for any other status the field stays null and Content
        // returns null on every access.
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
				// The `as` cast yields null whenever Content is null, which happens for any status
				// other than 200.
				return Content as GetOKContent;
			}
		}

  }
} 
