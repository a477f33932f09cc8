namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.ScheduledExpiration
{
    #region Imports

    using Melvimex.Communication.Api.Base;

    #endregion Imports

    /// <summary>
    /// Response wrapper for response from resource Delete
    /// </summary>
    public class DeleteResponse : Response
    {
    }
}
