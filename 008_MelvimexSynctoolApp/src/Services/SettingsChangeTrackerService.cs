/*
 * Polls the current settings every half second and compares their JSON with stored snapshots. From
 * this it detects unsaved edits, publishes updates, revalidates and keeps undo/redo stacks.
 * Initialize must come first. OnSettingsChanged then sets every baseline from the loaded settings
 * and starts the timer. Each undo entry is a full JSON snapshot, and the top entry mirrors the
 * current state. Public methods that touch the stacks share _checkLock with the polling code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Services
{
    internal class SettingsChangeTrackerService : ISettingsChangeTrackerService
    {
        private static readonly TimeSpan _changeMonitorPeriod = TimeSpan.FromSeconds(0.5);
        private readonly object _checkLock = new object();
        /// <summary>
        /// Created with no due time, so it never ticks until OnSettingsChanged starts it.
        /// </summary>
        private readonly System.Threading.Timer _timer;
        private IEventAggregator _eventAggregator;
        private readonly Stack<string> _redo = new Stack<string>();
        /// <summary>
        /// Full serialization of the last seen state, used to detect any edit.
        /// </summary>
        private string _settingsBeforeLast;
        /// <summary>
        /// Save-form serialization (serializeAllUpdateSettings false), the baseline for the unsaved
        /// flag and for reverting.
        /// </summary>
        private string _settingsBeforeSave;
        private ISyncSettingService _settingService;
        /// <summary>
        /// Baseline for ChangesSinceLastCheck.
        /// </summary>
        private string _setttingsBeforeCheck;
        private readonly Stack<string> _undo = new Stack<string>();

        public bool CurrentSettingChanged { get; private set; }
        public Dictionary<Tuple<string, SourceSettings>, ValidationResult> Validation { get; private set; } = new Dictionary<Tuple<string, SourceSettings>, ValidationResult>();

        public SettingsChangeTrackerService()
        {
            _timer = new System.Threading.Timer(OnTimerTick);
        }

        public List<string> ChangesSinceLastCheck()
        {
            var json = _settingService.Current?.SerializeToString(true);
            // When the JSON differs, this diffs against the old baseline and moves the baseline
            // forward, so each change is reported once. When nothing changed, it returns an empty
            // list.
            if (json != _setttingsBeforeCheck)
            {
                SyncSettings original = SyncSettings.DeserializeFromString(_setttingsBeforeCheck);
                _setttingsBeforeCheck = json;
                return _settingService.Current!.FindChanges(original!);
            }

            return new List<string>();
        }

        public bool CheckCurrentSettingChanged()
        {
            CheckChanges();
            return CurrentSettingChanged;
        }

        public Dictionary<Tuple<string, SourceSettings>, ValidationResult> GetUpToDateValidation()
        {
            CheckChanges();
            return Validation;
        }

        public void Initialize(IEventAggregator eventAggregator,
                        ISyncSettingService settingService)
        {
            _eventAggregator = eventAggregator;
            _settingService = settingService;
        }

        public void OnSettingsChanged(SyncSettings newSettings)
        {
            // Pauses polling (-1 means infinite) while the baselines and stacks are reset, then
            // restarts it below with the 0.5 s period.
            _timer.Change(-1, -1);
            string json = newSettings.SerializeToString(serializeAllUpdateSettings: false);
            _settingsBeforeSave = json;
            json = newSettings.SerializeToString(serializeAllUpdateSettings: true);
            _settingsBeforeLast = json;
            _setttingsBeforeCheck = json;
            CurrentSettingChanged = false;
            _undo.Clear();
            _redo.Clear();
            // Seeds the undo stack with the loaded state as its base entry, which Undo never pops.
            _undo.Push(json);
            _eventAggregator!.GetEvent<SettingsUndoRedoEvent>()
            .Publish(_settingService!.Current);
            _timer.Change(_changeMonitorPeriod, _changeMonitorPeriod);
            Validate(newSettings);
        }

        public List<string> OnSettingsSaved()
        {
            // Diffs the current settings against the previous save baseline, then makes the
            // current state the new baseline. The undo and redo stacks are left as they are.
            string json = _settingService.Current.SerializeToString(serializeAllUpdateSettings: false);
            SyncSettings original = SyncSettings.DeserializeFromString(_settingsBeforeSave);
            List<string> result = _settingService.Current.FindChanges(original);
            _settingsBeforeSave = json;
            CurrentSettingChanged = false;

            return result;
        }

        public bool CanUndo()
        {
            lock (_checkLock)
            {
                // Needs more than one entry because the bottom entry is the base state.
                return _undo.Count > 1;
            }
        }

        public bool CanRedo()
        {
            lock (_checkLock)
            {
                return _redo.Any();
            }
        }

        public void Redo()
        {
            lock (_checkLock)
            {
                if (_redo.Any())
                {
                    // The applied state becomes the new undo top. As long as its round trip gives
                    // the same JSON, the next poll neither pushes it again nor clears redo.
                    _undo.Push(_redo.Pop());
                    SyncSettings.DeserializeFromString(_undo.Peek()).CopyTo(_settingService!.Current);
                    _eventAggregator!.GetEvent<SettingsUpdatedEvent>()
                    .Publish(_settingService.Current);
                    _eventAggregator!.GetEvent<CurrentSettingsChangedEvent>()
                    .Publish(_settingService.Current);
                    _eventAggregator!.GetEvent<SettingsUndoRedoEvent>()
                    .Publish(_settingService.Current);
                    Validate(_settingService.Current);
                }
            }
        }

        public void Undo()
        {
            lock (_checkLock)
            {
                if (_undo.Count > 1)
                {
                    // Moves the current state onto redo and applies the state beneath it.
                    _redo.Push(_undo.Pop());
                    SyncSettings.DeserializeFromString(_undo.Peek()).CopyTo(_settingService!.Current);
                    _eventAggregator!.GetEvent<SettingsUpdatedEvent>()
                    .Publish(_settingService.Current);
                    _eventAggregator!.GetEvent<CurrentSettingsChangedEvent>()
                    .Publish(_settingService.Current);
                    _eventAggregator!.GetEvent<SettingsUndoRedoEvent>()
                    .Publish(_settingService.Current);
                    Validate(_settingService.Current);
                }
            }
        }

        public void UnSaveChanges()
        {
            lock (_checkLock)
            {
                if (_settingService.Current != null)
                {
                    // Reverts to the last saved state and empties both stacks. The next poll
                    // pushes the reverted state as the new base and clears CurrentSettingChanged.
                    if (_settingService.Current.SerializeToString(serializeAllUpdateSettings: false) != _settingsBeforeSave)
                    {
                        SyncSettings.DeserializeFromString(_settingsBeforeSave).CopyTo(_settingService.Current);
                        _undo.Clear();
                        _redo.Clear();
                        _eventAggregator!.GetEvent<SettingsUndoRedoEvent>()
                        .Publish(_settingService.Current);
                        _eventAggregator!.GetEvent<SettingsUpdatedEvent>()
                        .Publish(_settingService.Current);
                        _eventAggregator!.GetEvent<CurrentSettingsChangedEvent>()
                        .Publish(_settingService.Current);
                        Validate(_settingService.Current);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every timer tick and on demand from CheckCurrentSettingChanged and
        /// GetUpToDateValidation.
        /// </summary>
        private void CheckChanges()
        {
            lock (_checkLock)
            {
                if (_settingService.Current != null)
                {
                    var settings = _settingService.Current;
                    string json = settings.SerializeToString(serializeAllUpdateSettings: false);
                    // The two checks publish SettingsUnsavedEvent only when the flag flips. An
                    // edit sets it true, and undoing back to the saved JSON sets it false.
                    if (!CurrentSettingChanged && json != _settingsBeforeSave)
                    {
                        CurrentSettingChanged = true;
                        _eventAggregator!.GetEvent<SettingsUnsavedEvent>()
                        .Publish(_settingService.Current);
                    }

                    if (CurrentSettingChanged && json == _settingsBeforeSave)
                    {
                        CurrentSettingChanged = false;
                        _eventAggregator!.GetEvent<SettingsUnsavedEvent>()
                        .Publish(_settingService.Current);
                    }

                    // Uses the full serialization, the same form the undo stack stores.
                    json = settings.SerializeToString(serializeAllUpdateSettings: true);
                    if (json != _settingsBeforeLast)
                    {
                        _settingsBeforeLast = json;
                        _eventAggregator!.GetEvent<SettingsUpdatedEvent>()
                        .Publish(_settingService.Current);
                        Validate(settings);
                    }

                    // Pushes any state that differs from the undo top and clears redo. For
                    // example, after undoing to A with B on redo, an edit to C pushes C and drops
                    // B.
                    if (!_undo.Any() || _undo.Peek() != json)
                    {
                        _undo.Push(json);
                        _eventAggregator!.GetEvent<SettingsUndoRedoEvent>()
                        .Publish(_settingService.Current);
                        _redo.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// System.Threading.Timer calls this on a thread-pool thread, so the events above are
        /// published from that thread.
        /// </summary>
        private void OnTimerTick(object state)
        {
            CheckChanges();
        }

        private void Validate(SyncSettings settings)
        {
            // Replaces Validation with the new result and publishes it.
            var validation = SettingsValidator.Validate(settings);
            Validation = validation;
            _eventAggregator.GetEvent<SettingsValidationChangedEvent>().Publish(validation);
        }
    }
}
