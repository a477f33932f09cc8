namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// The result of a bar register check.
    /// </summary>
    public class EntityRechtspraakBarCheck
    {
    }
}
