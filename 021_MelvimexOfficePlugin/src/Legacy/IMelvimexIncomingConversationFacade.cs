/*
 * Legacy contract with a single call, SetNonMelvimexAsActive, that takes no arguments.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IMelvimexIncomingConversationFacade
    {
        void SetNonMelvimexAsActive();
    }
}
