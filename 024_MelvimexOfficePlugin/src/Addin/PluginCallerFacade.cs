/*
 * Gives legacy callers only the update check: it resolves IPluginCaller from MelvimexCore when
 * constructed and delegates CheckForUpdates to it.
 */
using System;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.OfficePlugin.Addin
{
    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public class PluginCallerFacade : IPluginCallerFacade
    {
        private readonly IPluginCaller _pluginCaller = MelvimexCore.Get<IPluginCaller>();

        public bool? CheckForUpdates()
        {
            return _pluginCaller.CheckForUpdates();
        }
    }
}
