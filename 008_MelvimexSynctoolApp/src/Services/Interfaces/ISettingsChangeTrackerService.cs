/*
 * Settings change tracking contract that is fed new SyncSettings, offers undo and redo, reports
 * whether the current setting changed and what changed since the last check, and holds validation
 * results.
 */
using System;
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Services.Interfaces
{
    public interface ISettingsChangeTrackerService
    {
        bool CurrentSettingChanged { get; }
        /// <summary>
        /// Keyed by a string paired with a SourceSettings, so one source can hold several results
        /// under different strings.
        /// </summary>
        Dictionary<Tuple<string, SourceSettings>, ValidationResult> Validation { get; }

        List<string> ChangesSinceLastCheck();
        bool CheckCurrentSettingChanged();
        Dictionary<Tuple<string, SourceSettings>, ValidationResult> GetUpToDateValidation();
        void OnSettingsChanged(SyncSettings newSettings);
        List<string> OnSettingsSaved();
        bool CanUndo();
        bool CanRedo();
        void Redo();
        void Undo();
        void UnSaveChanges();
    }
}
