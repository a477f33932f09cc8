namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// Sending statistics of one sender.
    /// </summary>
    public class EntitySenderStatistic
    {
    }
}
