namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// The public profile of an account.
    /// </summary>
    public class ProfileResponse
    {
    }
}
