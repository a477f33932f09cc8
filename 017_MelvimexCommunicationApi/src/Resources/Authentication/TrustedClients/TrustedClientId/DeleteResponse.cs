/*
 * Carries only the base response data for a trusted-client delete call.
 */
namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients.TrustedClientId
{
    public class DeleteResponse : Base.Response
    {
    }
}
