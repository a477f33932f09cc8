/*
 * Legacy contract that refreshes all ribbon state for a given Melvimex message.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;
    using Melvimex.Messages;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IOutlookRibbonControllerFacade
    {
        void UpdateAll(IMelvimexMessageBase message);
    }
}
