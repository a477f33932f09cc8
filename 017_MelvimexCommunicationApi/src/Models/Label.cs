namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A label of the label management system.
    /// </summary>
    public class Label
    {
    }
}
