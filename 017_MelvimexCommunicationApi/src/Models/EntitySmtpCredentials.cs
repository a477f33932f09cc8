namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// SMTP relay credentials of the organization.
    /// </summary>
    public class EntitySmtpCredentials
    {
    }
}
