using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailAsDefaultVerification;

/// <summary>
/// Parses only 200 OK responses; other statuses give null content.
/// </summary>
public class GetResponse: Response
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

            switch (StatusCode)
            {
                case global::System.Net.HttpStatusCode.OK:
                    // Blocks until the body is read, then caches the result for later calls.
                    _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;


            }

            return _typedContent;
        }
    }


    public virtual GetOKContent ContentOK => Content as GetOKContent;


}
