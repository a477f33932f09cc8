/*
 * Wraps the HTTP result of the quickstats GET and turns its body into typed content on demand:
 * Content deserializes an OK body once and caches it, and ContentOK returns the same object
 * already cast.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Organization.Quickstats
{
  /// <summary>
  /// Response messages
  /// </summary>
  public partial class GetResponse : Melvimex.Communication.Api.Base.Response
  {
    private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

    public override Melvimex.Communication.Api.Base.ResponseContent Content {
       get {
          if (_typedContent != null) return _typedContent;
          switch (StatusCode)
          {
            case HttpStatusCode.OK: {
              // Blocks the calling thread until the body has been read and deserialized, and any
              // status other than OK returns null on every read.
              _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
              return _typedContent;
            }
            default: return null;
          }
       }
    }

    public virtual GetOKContent ContentOK {
      get {
        return Content as GetOKContent;
      }
    }
   }
}
