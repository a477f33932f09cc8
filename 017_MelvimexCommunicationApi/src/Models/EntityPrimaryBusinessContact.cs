namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// The primary business contact of an organization or unit.
    /// </summary>
    public class EntityPrimaryBusinessContact
    {
    }
}
