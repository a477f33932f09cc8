namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// Statistics of revoked messages.
    /// </summary>
    public class EntityRevokedStats
    {
    }
}
