namespace Melvimex.OfficePlugin.Legacy;

using System;

[Obsolete("DO NOT USE! Only here for legacy reasons.")]
internal class MelvimexIncomingConversationFacade : IMelvimexIncomingConversationFacade
{
    /// <summary>
    /// Only passes the call through to the static MelvimexIncomingConversation method.
    /// </summary>
    public void SetNonMelvimexAsActive()
    {
        Internal.Models.MelvimexIncomingConversation.SetNonMelvimexAsActive();
    }
}
