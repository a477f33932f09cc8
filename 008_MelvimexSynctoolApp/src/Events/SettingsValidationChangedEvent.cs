/*
 * A Prism event whose payload maps a (string, SourceSettings) pair to its ValidationResult, so
 * subscribers get a whole batch of results at once.
 */
using System;
using Prism.Events;
using System.Collections.Generic;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Events
{
    internal class SettingsValidationChangedEvent : PubSubEvent<Dictionary<Tuple<string, SourceSettings>, ValidationResult>>
    {
    }
}
