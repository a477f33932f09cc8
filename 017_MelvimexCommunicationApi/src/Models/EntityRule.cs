namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A business rule.
    /// </summary>
    public class EntityRule
    {
    }
}
