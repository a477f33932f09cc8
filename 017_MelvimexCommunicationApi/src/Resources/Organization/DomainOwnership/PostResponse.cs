using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.DomainOwnership;

public class PostResponse: Response
{

    private ResponseContent _typedContent = null;

    /// <summary>
    /// Provides a typed response content for your convenience. 
    /// The inheriting classes may override the property to return more specific types.
    /// Otherwise the result may be null and you need to check the <see cref="Response.RawContent"/> property for HTTP content.
    /// </summary>
    public override ResponseContent Content
    {
        get
        {
            if (_typedContent is not null)
            {
                return _typedContent;
            }

            // Only 400 is parsed, because a successful claim returns no typed body here.
            switch (StatusCode)
            {
                case global::System.Net.HttpStatusCode.BadRequest:
                    _typedContent = RawContent.ReadAsAsync<PostBadRequestContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;


            }

            return _typedContent;
        }
    }


    /// <summary>
    /// Null for any status other than 400, including success.
    /// </summary>
    public virtual PostBadRequestContent ContentBadRequest => Content as PostBadRequestContent;


}
