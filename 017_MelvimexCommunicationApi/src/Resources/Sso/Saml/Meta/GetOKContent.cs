/*
 * Empty typed body for a 200 metadata reply; it declares no JSON properties.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.Meta
{
    public class GetOKContent : ResponseContent
    {
        public GetOKContent()
        {
        }
    }
}
