namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.UnRevoke
{
    #region Imports

    using Melvimex.Communication.Api.Base;

    #endregion Imports

    /// <summary>
    /// Response wrapper for response from resource Post
    /// </summary>
    public class PostResponse : Response
    {
    }
}
