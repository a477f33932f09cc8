namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A role of a user within a special.
    /// </summary>
    public class EntitySpecialRole
    {
    }
}
