using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailAsDefaultVerification;

/// <summary>
/// Parses only 200 OK into the update result; other statuses give null content.
/// </summary>
public class PutResponse: Response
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
                    // Blocks on the async read on first access and caches the result.
                    _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;


            }

            return _typedContent;
        }
    }


    public virtual PutOKContent ContentOK => Content as PutOKContent;


}
