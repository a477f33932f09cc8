namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A function (shared mailbox) an account belongs to.
    /// </summary>
    public class FunctionEntity
    {
    }
}
