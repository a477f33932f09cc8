/*
 * Legacy update check whose nullable result can be true, false or null.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IPluginCallerFacade
    {
        bool? CheckForUpdates();
    }
}
