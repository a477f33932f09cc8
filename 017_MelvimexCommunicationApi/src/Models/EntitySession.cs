namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A sign-in session of the account.
    /// </summary>
    public class EntitySession
    {
    }
}
