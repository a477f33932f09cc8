namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A push notification token of the user.
    /// </summary>
    public class NotificationToken
    {
    }
}
