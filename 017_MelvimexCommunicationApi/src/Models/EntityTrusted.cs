namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// The trusted-sender settings of a domain e-mail configuration.
    /// </summary>
    public class EntityTrusted
    {
    }
}
