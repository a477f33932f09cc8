using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailFooters;

/// <summary>
/// Parses the body only for 200 OK; any other status leaves Content null and the raw content must
/// be read instead.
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
            // Caches the parsed body because the underlying stream can normally be read only once.
            if (_typedContent is not null)
            {
                return _typedContent;
            }

            switch (StatusCode)
            {
                case global::System.Net.HttpStatusCode.OK:
                    // Blocks on the async read, so the first access to Content waits for the whole
                    // body to be read.
                    _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;


            }

            return _typedContent;
        }
    }


    public virtual GetOKContent ContentOK => Content as GetOKContent;


}
