/*
 * Wraps the authenticate POST result. Only a 406 Not Acceptable status yields typed content, which
 * is deserialized once from the body and cached. Every other status, including success, gives null
 * from Content and ContentNotAcceptable.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Signup.AddressbooksAuthenticate
{
  /// <summary>
  /// OK
  /// </summary>
  public partial class PostResponse : Melvimex.Communication.Api.Base.Response
  {
    private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

    public override Melvimex.Communication.Api.Base.ResponseContent Content {
       get {
          if (_typedContent != null) return _typedContent;
          switch (StatusCode)
          {
            case HttpStatusCode.NotAcceptable: {
              // Blocks the calling thread until the body is fully deserialized.
              _typedContent = RawContent.ReadAsAsync<PostNotAcceptableContent>().ConfigureAwait(false).GetAwaiter().GetResult();
              return _typedContent;
            }
            default: return null;
          }
       }
    }

    public virtual PostNotAcceptableContent ContentNotAcceptable {
      get {
        return Content as PostNotAcceptableContent;
      }
    }
   }
}
