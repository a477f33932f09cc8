/*
 * Plain authorize reply that inherits everything from Base.Response and adds no typed content.
 */
namespace Melvimex.Communication.Api.Resources.Authentication.Authorize
{
    public class PostResponse : Base.Response { }
}
