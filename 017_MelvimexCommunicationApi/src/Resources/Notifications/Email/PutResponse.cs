/*
 * Result of the email-setting update, with only the base response fields.
 */
namespace Melvimex.Communication.Api.Resources.Notifications.Email
{
    public class PutResponse : Melvimex.Communication.Api.Base.Response
    {
    }
}
